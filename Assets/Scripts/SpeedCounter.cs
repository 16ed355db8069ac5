/*
 * Each frame, unless the loading animation is running, writes App.prodSpeed into a localised speed
 * template. When App.prodBoostSpeed exceeds 1, the boost template is used instead, with the
 * multiplier as a second argument.
 */
using UnityEngine;
using VelriNex;

public class SpeedCounter : MonoBehaviour
{
    private TextMesh tm;

	// Use this for initialization
    void Start()
    {
        tm = GetComponent<TextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        if (App.isLoadingAnim) return;
        if (App.prodBoostSpeed > 1.0f)
        {
            tm.text = string.Format(App.GetLang("speedmeter_boost"), NumberUtility.FormatUnit(App.prodSpeed), NumberUtility.FormatUnit(App.prodBoostSpeed, 1, true));
        }
        else
        {
            tm.text = string.Format(App.GetLang("speedmeter"), NumberUtility.FormatUnit(App.prodSpeed));
        }
    }
}
