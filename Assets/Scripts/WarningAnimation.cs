/*
 * Scrolls each assigned object left at 100 units per second and wraps it back to x 800 once it
 * passes x -320, giving an endless loop.
 */
using UnityEngine;

public class WarningAnimation : MonoBehaviour {

    public GameObject[] objs;

    // Use this for initialization
    void Start ( )
    {
       
    }
	
	// Update is called once per frame
	void Update ( )
    {
        for( int i = 0; i < objs.Length; ++i )
        {
            var pos = objs[i].transform.position;
            pos += new Vector3(-100f * Time.deltaTime, 0.0f, 0.0f);
            if( pos.x < -320 )
            {
                pos.x = 800;
            }
            objs[i].transform.position = pos;
        } 
	}
}
