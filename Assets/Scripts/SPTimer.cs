/*
 * Shows App.spAttackTimer as mm:ss every frame and leaves it blank under one second; e.g. 75.9 is
 * truncated to 75 and shown as 01:15.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class SPTimer : MonoBehaviour
{
    private Text uText;

    // Use this for initialization
    void Start()
    {
        uText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        int m = (int)App.spAttackTimer / 60;
        int s = (int)App.spAttackTimer % 60;
        if (m == 0 && s == 0)
        {
            uText.text = string.Empty;
        }
        else
        {
            uText.text = string.Format("{0:D2}:{1:D2}", m, s);
        }
    }
}
