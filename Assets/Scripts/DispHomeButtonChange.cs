/*
 * Shows sprites[1] while the app's current scene is HomeScene and sprites[0] otherwise, rechecked
 * every frame.
 */
using UnityEngine;

public class DispHomeButtonChange : MonoBehaviour {

	SpriteRenderer sr;
	public Sprite[] sprites = new Sprite[2];

	void Start () {
		sr = GetComponent<SpriteRenderer>();
	}

	void Update () {
		if ( VelriNex.App.sceneName == "HomeScene" ) {
			sr.sprite = sprites[1];
		}
		else {
			sr.sprite = sprites[0];
		}
	}
}
