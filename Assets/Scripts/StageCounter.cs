/*
 * Shows "Stage" plus App.backgroundID on a TextMesh, rewriting it only when the ID grows, never
 * when it drops.
 */
using UnityEngine;
using VelriNex;

// ステージを表示する
public class StageCounter : MonoBehaviour {

    private TextMesh tm;
    private int id;

    void Start () {
		tm = GetComponent<TextMesh>();
		tm.text = "Stage" + App.backgroundID;
		id = App.backgroundID;
	}
	
	void Update () {
	    if (id < App.backgroundID) {
			id = App.backgroundID;
		tm.text = "Stage" + App.backgroundID;
		}
	}
}
