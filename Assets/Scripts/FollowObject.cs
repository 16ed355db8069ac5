/*
 * Re-parents this object under a parent found by name and keeps it at a fixed x/y offset from
 * another object found by name, keeping its own z. The parent is resolved first, then the followed
 * object; once both exist the position is tracked each frame and sendMessage is delivered once to
 * the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowObject : MonoBehaviour {

	[SerializeField]
	private GameObject followObj;
	[SerializeField]
	private GameObject followParent;
	[SerializeField]
	public Vector3 relativePos;
	[SerializeField]
	public string followObjpath = string.Empty;
	[SerializeField]
	public string followParentpath = string.Empty;
	[SerializeField]
	public string sendMessage = string.Empty;

    void Update () {
		transform.localScale = new Vector3( 1,1,1 );
		if ( followParent == null ) {
			followParent = GameObject.Find( followParentpath );
			if ( followParent == null ) return;
		}
		if (followObj == null) {
			followObj = GameObject.Find( followObjpath );
			// Parenting happens in the lookup frame even if the followed object is still missing,
			// so tracking starts on a later frame.
			this.transform.SetParent( followParent.transform );
			this.transform.SetAsLastSibling();
		}
        else {
			transform.position = new Vector3( followObj.transform.position.x + relativePos.x , followObj.transform.position.y + relativePos.y , transform.position.z );
			if ( sendMessage != string.Empty ) {
				followParent.SendMessage( "OnRecieve" , sendMessage );
				// Cleared after sending, so the message goes out a single time.
				sendMessage = string.Empty;
			}
		}
    }
}
