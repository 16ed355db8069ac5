/*
 * Shows a story one page at a time. StoryInit counts pages by probing language keys story_ID_1,
 * story_ID_2 and so on until one is empty, and Update advances one page per tap flag. After the
 * last page, StoryEnd counts the story as seen, returns to HomeScene and saves.
 */
using UnityEngine;
using VelriNex;

// ストーリーの頁送り(文章は言語表の story_ID_頁)
public class StoryController : MonoBehaviour {

	public static StoryController instance = null;

	public TextMesh tmText_Mes;
	private int storyID;

	void Awake () {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	public void StoryInit (int id) {
		storyID = id;
		App.isStoryModeAnim = true;
		App.isMesBoxClick = false;
		App.StoryPageMAX = 0;
		// For example, if story_3_1 and story_3_2 exist and story_3_3 is empty, the story has 2
		// pages.
		while (App.GetLang("story_" + id + "_" + (App.StoryPageMAX + 1)) != string.Empty) {
			App.StoryPageMAX++;
		}
		App.storyPage = 1;
		ShowPage();
	}

	void Update () {
		if (!App.isMesBoxClick) return;
		App.isMesBoxClick = false;
		if (!App.isStoryModeAnim) return;
		App.storyPage++;
		if (App.storyPage > App.StoryPageMAX) {
			StoryEnd();
		} else {
			ShowPage();
		}
	}

	void ShowPage () {
		tmText_Mes.text = App.Rep(App.GetLang("story_" + storyID + "_" + App.storyPage));
	}

	public void StoryEnd () {
		App.cntLookedStory[storyID]++;
		App.isStoryModeAnim = false;
		CameraUtility.instance.SceneTrans("HomeScene");
		UserDataManager.instance.Sav();
	}
}
