/*
 * Displays the localized text for a key, passed through App.GetLang and then App.Rep, and hides it
 * again; TutorialController sets progress every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

// チュートリアルの文章表示(進行値はEnemyControllerが読む)
public class TutorialView : MonoBehaviour {

	public int progress;
	public GameObject obj_Mes;
	public Text uiText_Mes;

	public void Show (string key) {
		obj_Mes.SetActive(true);
		uiText_Mes.text = App.Rep(App.GetLang(key));
	}

	public void Hide () {
		obj_Mes.SetActive(false);
	}
}
