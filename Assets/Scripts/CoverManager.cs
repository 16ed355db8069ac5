/*
 * Keeps one persistent cover sprite across scenes, drawn at sorting order 9999 and moved each
 * LateUpdate to the position of whatever object carries the MainCamera tag.
 */
using UnityEngine;

public class CoverManager : MonoBehaviour {

	public static CoverManager instance = null;
	public GameObject cam;
	public SpriteRenderer sr;

    void Start () {
        // A later instance destroys itself, so only the first one survives scene loads.
        if (instance != null) {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

		sr = GetComponent<SpriteRenderer>();
		sr.enabled = true;
		sr.sortingOrder = 9999;

        DontDestroyOnLoad(gameObject);
	}

	void LateUpdate() {
		// set target (camera to follow)
		if (cam==null) {
			cam = GameObject.FindGameObjectWithTag("MainCamera");
		}
		if (cam!=null) {
			transform.position = cam.transform.position + new Vector3( 0,0,0.5f );
		}
	}
}
