/*
 * Toggle button that switches the global time scale between 1 and 5 and relabels its child Text to
 * match the current state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSpeedUp : MonoBehaviour {

	Button uibutton;
	Text uitext;
	public bool isSpeedUp;

    void Start () {
		uibutton = GetComponent<Button>();
		uitext = GetComponent<Transform>().FindDeep( "Text" ).GetComponent<Text>();
		uitext.text = "SpeedUp!";
		isSpeedUp = false;
    }

	public void OnClick() {
		if (isSpeedUp) {
			Time.timeScale = 1;
			isSpeedUp = false;
			uitext.text = "SpeedUp!";
		}
		else {
			// Time.timeScale also scales Time.deltaTime, so every deltaTime-based timer and
			// movement runs five times faster.
			Time.timeScale = 5;
			isSpeedUp = true;
			uitext.text = "SpeedReset";
		}
	}
}
