/*
 * Routes enemy taps, target changes and special attacks to EnemyView, and runs its per-frame
 * update in one of three states. Before the first tutorial is cleared, the enemy starts in
 * TUTORIAL, uses the tutorial update and gates actions on tutorialView progress. Once the tutorial
 * is cleared, it passes through NONE into MAIN. MAIN and NONE then alternate on the stage start
 * animation flag, which pauses enemy updates while the flag is set.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public enum EnemyController_STATUS
    {
        NONE = 0,
        MAIN,
        TUTORIAL,
    };

    public EnemyController_STATUS status;
    private EnemyController_STATUS oldStatus;

    private EnemyView enemyView;

    public TutorialView tutorialView;

    public void OnReceive( string action )
    {
        // Actions are "Name" or "Name_key"; "TargetChange_2" targets enemy 2, while a bare
        // "TargetChange" falls back to ActionTargetChange.
        string[] argument = action.Split("_"[0]);

        var actionName = argument[0];
        var key = "";

        if( argument.Length >= 2 )
        {
            key = argument[1];
        }

        switch( actionName )
        {
            case "Tap":
                // Before the tutorial is cleared, taps are ignored until progress passes 4.
                if( tutorialView.progress <= 4 && !VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] ) { return; }

                enemyView.ActionTap();
                break;

            //チュートリアル
            case "TargetChange":
                int target = 0;
                if( int.TryParse( key , out target ) )
                {
                    enemyView.ActionTargetChangeForLongPush( target );
                }
                else
                {
                    enemyView.ActionTargetChange();
                }
                break;

            // Unlike TargetChange, a missing or non-numeric key does nothing here.
            case "Enemy":
                target = 0;
                if( int.TryParse( key , out target ) )
                {
                    enemyView.ActionTargetChangeForLongPush( target );
                }
                break;

            case "SPAttack":
                // Before the tutorial is cleared, the special attack is ignored until progress
                // passes 20.
                if( tutorialView.progress <= 20 && !VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] ) { return; }

                if( VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] )
                {
                    enemyView.ActionSPAttack();

                }
                else
                {
                    //必ず当たるタップ
                    enemyView.ActionTutorialSPAttack();
                }
                break;
        }
    }

    void Start()
    {
        name = GetType().ToString();
        enemyView = gameObject.GetComponent<EnemyView>();

        //
        //チュートリアル未クリアの場合、別モード
        //
        if( VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] )
        {
            status = EnemyController_STATUS.MAIN;
            oldStatus = EnemyController_STATUS.NONE;
        }
        else
        {
            status = EnemyController_STATUS.TUTORIAL;
            oldStatus = EnemyController_STATUS.NONE;
        }
    }

    void Update()
    {
        switch( status )
        {
            case EnemyController_STATUS.NONE:
                UpdateNONE();
                // Returning early is harmless because oldStatus already equals NONE, so MAIN still
                // sees a change on the next frame and reruns InitMain.
                if( !VelriNex.App.isStageStartAnim )
                {
                    status = EnemyController_STATUS.MAIN;
                    return;
                }
                break;

            case EnemyController_STATUS.MAIN:
                if( status != oldStatus )
                {
                    enemyView.InitMain();
                }
                enemyView.UpdateMain();
                if( VelriNex.App.isStageStartAnim )
                {
                    status = EnemyController_STATUS.NONE;
                }
                break;


            //
            //チュートリアル用（タップ誘導もヒントリスト開放まで）
            //
            case EnemyController_STATUS.TUTORIAL:
                if( status != oldStatus )
                {
                    enemyView.InitMain();
                }
                enemyView.UpdateTutorial();

                // Clearing the tutorial sends the enemy to NONE, which hands over to MAIN with a
                // fresh InitMain.
                if( VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] )
                {
                    status = EnemyController_STATUS.NONE;
                }
                break;
        }

        if( status != oldStatus )
        {
            oldStatus = status;
        }
    }

    void UpdateNONE()
    {

    }
}
