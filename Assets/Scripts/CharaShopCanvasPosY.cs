/*
 * Places this object 200 units above the object named Footer at start, keeping its own x and z.
 */
using UnityEngine;

public class CharaShopCanvasPosY : MonoBehaviour {

	Transform footer;

    void Start () {
		footer = GameObject.Find("Footer").transform;
		Vector3 pos = transform.position;
		transform.position = new Vector3( pos.x , footer.position.y + 200 , pos.z  );
    }
}
