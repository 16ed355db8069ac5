/*
 * Shows or hides the buy button for the selected popup character, depending on whether that
 * character's count equals COST_NONE. The count is cached in num so the sprite and collider are
 * refreshed only when it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class CharaButtonBuy : MonoBehaviour {

	SpriteRenderer sr;
	BoxCollider2D bc;
	int num;

    void Start () {
		sr = GetComponent<SpriteRenderer>();
		bc = GetComponent<BoxCollider2D>();
		num = VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID];
		UpdateBuyButton();
    }

    void Update () {
		// Compares against the cached count each frame; only a different value triggers
		// UpdateBuyButton.
		if ( num == VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID] ) return;
		num = VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID];
		UpdateBuyButton();
    }

	void UpdateBuyButton() {
		if ( VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID] == ConstValue.COST_NONE ) {
			sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
			// Hidden by full transparency plus a disabled collider, so it can be neither seen nor
			// tapped.
			sr.color = new Color( 0f,0f,0f,0f );
			bc.enabled = false;
		}
		else  {
			sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
			sr.color = new Color( 1,1,1,1 );
			bc.enabled = true;
		}
	}
}
