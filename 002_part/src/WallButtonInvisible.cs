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
		gameObject.SetActive(true);
	    }
	    else {
		gameObject.SetActive(false);
	    }
	}
}
