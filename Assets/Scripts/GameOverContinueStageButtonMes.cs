/*
 * Fills the continue label with its cost, the current floor and the user's chip count, and hides
 * the grandparent object on floors ending in 1.
 */
using VelriNex;
using UnityEngine;
using UnityEngine.UI;

public class GameOverContinueStageButtonMes : MonoBehaviour {
    Text uitext;

    void Start() {
        uitext = GetComponent<Text>();

        // Checked once at Start, e.g. floor 21 hides the continue option for this popup.
        if (App.floor % 10 == 1) {
            transform.parent.parent.gameObject.SetActive(false);
        }
    }

    void Update() {
        long floor = App.floor;
        if (floor < 2) {
            floor = 2;
        }
        uitext.text = string.Format(App.GetLang("continue_mes"), App.GetLang("continue_cost"), App.floor, User.chip).Replace("%newline%", System.Environment.NewLine);
    }
}
