/*
 * Each frame, picks the popup sprite for the character chosen at Start by its evolution stage,
 * loading it from Resources at Image/chara/{id}/{stage}.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaPopupBG : MonoBehaviour {
	int charanum;
	int animCnt;
	SpriteRenderer sr;
	int id;
	string nowEvo = string.Empty;
	string mode = string.Empty;
	static int animChangeCnt = 10;
	int animMode = 1;
	string nowSprite = string.Empty;

	void Start () {
		sr = GetComponent<SpriteRenderer>();
		id = VelriNex.App.selectPopupCharaID;
	}

    void Update () {
		mode = VelriNex.App.selectPopupCharaMode;
		animMode = 1;
		int mapping = 0;
		// The last charaNum entry always gets stage 0; otherwise a count at or above charaEvoNumV2
		// gives 2, at or above charaEvoNumV1 gives 1, and below that 0.
		if (id < VelriNex.App.charaNum.Length - 1) {
			if (VelriNex.App.charaNum[id] >= VelriNex.App.charaEvoNumV2) {
				mapping = 2;
			} else if (VelriNex.App.charaNum[id] >= VelriNex.App.charaEvoNumV1) {
				mapping = 1;
			} else {
				mapping = 0;
			}
		}

		sr.sprite = Resources.Load<Sprite>(string.Format("Image/chara/{0}/{1}",id,mapping));
    }
}
