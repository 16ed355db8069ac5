/*
 * Every frame, shows the wall button only when the server binding "admode_wall" is "1" and
 * ReviewManager.InvisibleWallButton() returns true; otherwise the button is hidden.
 */
using UnityEngine;
using VelriNex;
using UnityEngine.UI;

public class WallButtonInvisible : MonoBehaviour {

	SpriteRenderer sr;
	BoxCollider2D bc;
	Image uiImage;
	Button btButton;

	void Start () {
	    sr = this.GetComponent<SpriteRenderer>();
	    bc = this.GetComponent<BoxCollider2D>();
	    uiImage = this.GetComponent<Image>();
	    btButton = this.GetComponent<Button>();
	}

	void Update () {
	    if (Server.GetBind("admode_wall") == "1" && ReviewManager.instance.InvisibleWallButton()) {
		SetVisible(true);
	    }
	    else {
		SetVisible(false);
	    }
	}

	// GameObject ごと止めると Update も止まり戻せないので、表示と当たりだけを切り替える
	void SetVisible(bool isVisible) {
	    // Each component is optional, so the script works on either a sprite or a UI object.
	    if (sr != null) sr.enabled = isVisible;
	    if (bc != null) bc.enabled = isVisible;
	    if (uiImage != null) uiImage.enabled = isVisible;
	    if (btButton != null) btButton.enabled = isVisible;
	}
}
