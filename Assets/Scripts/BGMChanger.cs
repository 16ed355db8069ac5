/*
 * Keeps the background-music volume equal to this object's slider, seeding the slider from the
 * stored volume the first time Update runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGMChanger : MonoBehaviour {

	Slider uislider;

	void Init() {
		if ( uislider != null ) return;
		uislider = GetComponent<Slider>();
		uislider.value = SoundManager.instance.volume.BGM;
	}

    void Update () {
		Init();

		SoundManager.instance.volume.BGM = uislider.value;
    }
}
