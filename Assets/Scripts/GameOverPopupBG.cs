/*
 * Loads the game-over popup background from StreamingAssets/Image/clear_popup/{sharePath}.png
 * through WWW and turns the bytes into a sprite using Util.center. sharePath is set to
 * clear_raion01 before the load starts, and a load error is only logged, leaving the sprite
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameOverPopupBG : MonoBehaviour {

	SpriteRenderer sr;

    void Start () {
		sr = GetComponent<SpriteRenderer>();
		int id = UnityEngine.Random.Range( 0 , VelriNex.App.charaClassNum ) % 20;
		int num = VelriNex.App.charaNum[id];
		int mapping = 1;
		if (num >= VelriNex.App.charaEvoNumV2) {
			mapping = 3;
		}
		else if (num >= VelriNex.App.charaEvoNumV1) {
			mapping = 2;
		}
		VelriNex.App.sharePath = "clear_raion01";
		Debug.Log(Application.streamingAssetsPath + "/Image/clear_popup/" + VelriNex.App.sharePath + ".png" );
		StartCoroutine( Init() );
    }

	IEnumerator Init() {
		string path =  string.Empty + Application.streamingAssetsPath + "/Image/clear_popup/" + VelriNex.App.sharePath + ".png" ;

		using (var www = new UnityEngine.WWW(path))
		{
			// Yielding the WWW waits until the request completes; the using block disposes it
			// afterwards.
			yield return www;
			if (www.error != null)
			{
				Debug.Log(www.error);
				yield break;
			}

			sr.sprite = VelriNex.Util.ImageToSprite(www.bytes, VelriNex.Util.center);
		}
	}
}
