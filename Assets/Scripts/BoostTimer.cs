/*
 * Shows the remaining boost time from App.boostTimer as a mm:ss label, rebuilding the text only
 * when the whole-second value changes and clearing it once the time reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class BoostTimer : MonoBehaviour
{
    int boosttimer;
    Text uText;
	// Use this for initialization
	void Start ()
    {
        uText = transform.GetComponent<Text>();
        uText.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Comparing truncated seconds limits formatting to once per second; e.g. 125.7 becomes
        // 125, shown as 02:05.
        if (boosttimer != (int)App.boostTimer)
        {
            boosttimer = (int)App.boostTimer;
            int m = boosttimer / 60;
            int s = boosttimer % 60;
            if (m == 0 && s == 0)
            {
                uText.text = string.Empty;
            }
            else
            {
                uText.text = string.Format("ブースト残り時間 {0:D2}:{1:D2}", m, s);
            }
        }
	}
}
