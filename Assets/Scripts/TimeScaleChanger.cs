/*
 * Maps a Slider onto Time.timeScale on a log scale, reading the Slider lazily on the first Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeScaleChanger : MonoBehaviour {

	private Slider uislider;

	void Start () {
	    
	}

	void Init () {
        if (uislider != null) return;

		uislider = this.GetComponent<Slider>();
	    uislider.value = Time.timeScale;
	}
	
	// Update is called once per frame

	void Update () {
		Init();
		
		// Value 0 gives 0.1, 1 gives normal speed, and 2 gives 10.
		Time.timeScale = 0.1f * Mathf.Pow(10, uislider.value);
	}
}
