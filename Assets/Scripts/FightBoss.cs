/*
 * Drives a button that toggles between retreating one floor and returning to the boss floor.
 * Pressing it outside the retreat state records the floor in stopFloor, steps back one floor and
 * sets isNegativeFeedBack; pressing again clears the animation flags and the state and returns to
 * stopFloor. Each press removes damage numbers and Tishibuki effects and sets isStageStartAnim
 * before LoadFloorData. UpdateDisp runs every frame to hide the button during animations and to
 * pick its label and color from the state.
 */
using VelriNex;
using UnityEngine;
using UnityEngine.UI;

public class FightBoss : MonoBehaviour {

    Text uitext;
    Button uibutton;
    Image uiimage;

	void Start () {
        uitext = GetComponent<Transform>().FindDeep("fight_boss_text").GetComponent<Text>();
        uibutton = GetComponent<Button>();
        uiimage = GetComponent<Image>();
        UpdateDisp();
    }
	
	void Update () {
        UpdateDisp();
    }

    public void OnClick() {

        // Presses are ignored while a menu is open or during game-over, stage-start or retry
        // animations.
        if ( VelriNex.App.isMenuOpen ) {
            return;
        }

        if ( VelriNex.App.isGameOverAnim || VelriNex.App.isStageStartAnim || VelriNex.App.isRetryStageAnim ) {
            return;
        }

        //ダメージ表示オブジェクトがあったら削除
        GameObject[] damageDisps = GameObject.FindGameObjectsWithTag("DamageDispNum");

        foreach (GameObject obj in damageDisps) {
    	   Destroy( obj );
        }

        //ティシブキを削除
        GameObject[] tishibukis = GameObject.FindGameObjectsWithTag("Tishibuki");

        foreach (GameObject obj in tishibukis) {
           Destroy( obj );
        }

        // Set before LoadFloorData, so UpdateDisp hides the button and further presses return
        // early until this flag is cleared.
        App.isStageStartAnim = true;
        if ( App.isNegativeFeedBack ) {
            App.isCoinGetAnim = false;
            App.isClearAnim = false;
            App.isEffectAnim = false;
            App.isNegativeFeedBack = false;
            App.floor = App.stopFloor;

            // Converts the floor to stage and loop, e.g. with 10 stagedata rows floor 25 gives
            // stage (24 % 10) + 1 = 5 and loop 24 / 10 = 2.
            App.stage = (int)( ( App.floor - 1 ) % App.stagedata.GetLength( 0 ) + 1 );
            App.loopcnt = (int)( ( App.floor - 1 ) / App.stagedata.GetLength( 0 ) );

            App.LoadFloorData();
            
        } else if ( !App.isNegativeFeedBack ) {
            App.isNegativeFeedBack = true;
            App.stopFloor = App.floor;

            // Floor 1 or below becomes 1, so retreating from the first floor reloads floor 1.
            if (App.floor <= 1) {
                App.floor = 1;
            }
            else {
                App.floor--;
            }

            App.stage = (int)( ( App.floor - 1 ) % App.stagedata.GetLength( 0 ) + 1 );
            App.loopcnt = (int)( ( App.floor - 1 ) / App.stagedata.GetLength( 0 ) );

            App.LoadFloorData();
        }
   }

    void UpdateDisp() {
       if ( VelriNex.App.isNegativeFeedBack ) {
            if ( VelriNex.App.isGameOverAnim || VelriNex.App.isStageStartAnim || VelriNex.App.isRetryStageAnim ) {
                uitext.text = string.Empty;
                uibutton.interactable = false;
                uiimage.enabled = false;
                return;
            }
            uibutton.interactable = true;
            uiimage.enabled = true;
            uitext.text = App.GetLang("fight_boss_mes_positive");
            // In the retreat state the button shows the positive message on a blue tint.
            uiimage.color = new Color( 0.5f , 0.5f , 1.0f , 1.0f );
            
        }
        else if ( !VelriNex.App.isNegativeFeedBack ) {
            if ( VelriNex.App.isClearAnim || VelriNex.App.isGameOverAnim || VelriNex.App.isCoinGetAnim || VelriNex.App.isStageStartAnim || VelriNex.App.isRetryStageAnim ) {
                uitext.text = string.Empty;
                uibutton.interactable = false;
                uiimage.enabled = false;
                return;
            }
            // Shown only while the floor is not above stopFloor and does not end in 1, so floors
            // 1, 11, 21 and so on never offer a retreat.
            if ( VelriNex.App.floor <= VelriNex.App.stopFloor && VelriNex.App.floor%10 != 1) {
                uibutton.interactable = true;
                uiimage.enabled = true;
                uitext.text = App.GetLang("fight_boss_mes_negative");
                uiimage.color = new Color( 1.0f , 0.0f , 0.0f , 1.0f );
                
            }
            else {
                uitext.text = string.Empty;
                uibutton.interactable = false;
                uiimage.enabled = false;
            }
        }
    }
}
