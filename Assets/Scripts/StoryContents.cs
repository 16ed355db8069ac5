/*
 * Enables story button bt_story_n once App.cntLookedStory[n] is positive. Update polls the counts
 * each frame and redraws only changed entries. Public handlers let debug UI overwrite saved
 * values, switch debug mode, wipe PlayerPrefs, set volumes and free memory.
 */
using UnityEngine;
using VelriNex;
using UnityEngine.UI;

// ストーリボタンの管理とデバック機能
public class StoryContents : MonoBehaviour {

    /// <summary>
    /// Resized in Start to match cntLookedStory; index 0 is skipped, and Update assumes the length
    /// does not change after Start.
    /// </summary>
    private int[] storycnt = new int[10];

    void Start () {

		// bt
		storycnt = new int[App.cntLookedStory.Length];
	    for (int i = 1; i < App.cntLookedStory.Length; i++) {
			storycnt[i] = App.cntLookedStory[i];
			UpdateStoryContents(i);
		}
	}
	
	void Update () {
		// bt
	    for (int i = 1; i < App.cntLookedStory.Length; i++) {
		    if (storycnt[i] == App.cntLookedStory[i]) continue;
			storycnt[i] = App.cntLookedStory[i];
			UpdateStoryContents(i);
	    }
	}

    private void UpdateStoryContents(int n)
    {
	    if (transform.FindDeep("bt_story_" + n) == null) return;

        Image image = transform.FindDeep("bt_story_" + n).GetComponent<Image>();
        Button button = transform.FindDeep("bt_story_" + n).GetComponent<Button>();

	   // A count of zero or less disables the button; a missing Button component is skipped.
	   if(App.cntLookedStory[n] <= 0) { // ロック解除されてない場合
		    if(button)button.interactable = false;
		}
		else {
		    if(button)button.interactable = true;
		}
    }


	// ========
	// デバック
	// 所持数を書き換える
	public void EditProd(string str) {
		// On unparsable input TryParse sets App.prod to 0, and that value is saved.
		double.TryParse(str, out App.prod);
		UserDataManager.instance.Sav();
	}

	// フロアを書き換える
	public void EditFloor(string str) {
		long.TryParse(str, out App.floor);
		// The floor maps onto the stagedata rows. With 10 rows, floor 23 gives stage (22 % 10) + 1
		// = 3 and loopcnt 2. A failed parse leaves floor 0, so stage becomes (-1 % 10) + 1 = 0.
		App.stage = (int)((App.floor - 1) % App.stagedata.GetLength(0) + 1);
		App.loopcnt = (int)((App.floor - 1) / App.stagedata.GetLength(0));
		UserDataManager.instance.Sav();
	}

	public void EditEnemyHP(string str) {
	}

	// デバックモードの切り替え
	public void ToggleDebugMode(bool isdebug) {
		App.isDebug = isdebug;
	}

	// 保存データをすべて削除する
	public void PushPlayerPrefsInit() {
		// Only the stored keys are cleared; the values already loaded into App are not touched
		// here.
		PlayerPrefs.DeleteAll();
	}

	// BGMのボリューム
	public void EditVolumeBGM(float vol) {
		Debug.Log("vol:" + vol);
		SoundManager.instance.volume.BGM = vol;
		Debug.Log("BGM:" + SoundManager.instance.volume.BGM);
	}

	// SEのボリューム
	public void EditVolumeSE(float vol) {
		Debug.Log("vol:" + vol);
		SoundManager.instance.volume.SE = vol;
		Debug.Log("SE:" + SoundManager.instance.volume.SE);
	}

	// メモリ解放
	public void MemoryRefresh() {
		// The managed heap is collected first, and then unused Unity assets are unloaded.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}


}
