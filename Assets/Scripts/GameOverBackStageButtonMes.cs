/*
 * Each frame fills this label with the back_floor_mes text naming the floor the player would
 * return to.
 */
using VelriNex;
using UnityEngine;
using UnityEngine.UI;

public class GameOverBackStageButtonMes : MonoBehaviour {
    Text uitext;

    void Start() {
        uitext = GetComponent<Text>();
    }

    void Update() {
        long floor = App.floor;

        // Floors ending in 1 show themselves; others show the previous floor, e.g. 15 shows 14,
        // and values below 2 show 1.
        if ( floor%10 == 1 ) {
            uitext.text = string.Format(App.GetLang("back_floor_mes"), floor).Replace("%newline%", System.Environment.NewLine);
        }
        else {
            if (floor < 2) {
                floor = 2;
            }
            uitext.text = string.Format(App.GetLang("back_floor_mes"), floor - 1).Replace("%newline%", System.Environment.NewLine);
        }
    }
}
