/*
 * Drives the character shop panel through a status machine in Update. That machine either
 * initializes and refreshes the view, or eases the panel toward one of two fixed heights when the
 * tutorial asks for it. Button taps arrive through the three-argument OnRecieve, and the name of
 * the button object encodes what to open. Each tap stores the selected character mode, type and ID
 * in shared app state, then creates a character or boss popup. While the first tutorial is
 * unfinished, the minion buttons respond only at their tutorial step and report that step to the
 * TutorialController object.
 */
using UnityEngine;

public class CharaShopController : MonoBehaviour , IRecieverMessage
{
    /// <summary>
    /// Target local Y positions for the two tutorial scroll jumps.
    /// </summary>
    private const float SCROLL_JUMP1_Y = 240;
    private const float SCROLL_JUMP2_Y = 422;

    public enum CharaShopController_STATUS
    {
        NONE = 0,
        MAIN,
        SCROLL_JUMP1,
        SCROLL_JUMP2,
    };

    public CharaShopController_STATUS status;
    /// <summary>
    /// Holds last frame's status so the MAIN branch can call InitMain once on entry.
    /// </summary>
    private CharaShopController_STATUS oldStatus;

    private CharaShopView charaShopView;



    /// <summary>
    /// IRecieverMessageIF
    /// </summary>

    public void OnRecieve( string actionName )
    {
       
        // Unknown action names leave the status unchanged.
        switch( actionName )
        {
            case "ScrollJump1":
                status = CharaShopController_STATUS.SCROLL_JUMP1;
                break;

            case "ScrollJump2":
                status = CharaShopController_STATUS.SCROLL_JUMP2;
                break;
        }
    }


    public void OnRecieve( string callFuncName , GameObject obj , string param )
    {
        // The name is split on underscores: the first part is a fallback mode, a second part
        // overrides it, and a third is the category, so "Btn_AutoProd_3" gives mode AutoProd and
        // category "3".
        string[] split = obj.name.Split("_"[0]);

        string mode = split[0];
        string cate = "";

        if( split.Length >= 2 )
        {
            mode = split[1];
        }
        if( split.Length >= 3 )
        {
            cate = split[2];
        }

        switch( mode )
        {
            //子分強化
            case "HP":
                // During the first tutorial this button works only at step 16 and sends Check_16
                // to the tutorial; any other step ignores the tap.
                if( !VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] )
                {
                    if( TutorialController.progress != 16 ) { return; }

                    GameObject.Find("TutorialController").SendMessage("OnReceive", "Check_16");

                }
                // Type 0 with ID 0 belongs to this button; Tap uses ID 1 and purchasable minions
                // start at ID 2.
                VelriNex.App.selectPopupCharaMode = "walk";
                VelriNex.App.selectPopupCharaType = 0;
                VelriNex.App.selectPopupCharaID = 0;

                VelriNex.Util.CreatePopup( "Prefab/Popup/CharaPopup" ,"CharaPopup" );
                break;

            //クリック強化
            case "Tap":
                if( !VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] )
                {
                    if( TutorialController.progress != 13 ){ return; }

                    GameObject.Find("TutorialController").SendMessage("OnReceive", "Check_13");

                }
                VelriNex.App.selectPopupCharaMode = "walk";
                VelriNex.App.selectPopupCharaType = 0;
                VelriNex.App.selectPopupCharaID = 1;

                VelriNex.Util.CreatePopup( "Prefab/Popup/CharaPopup" ,"CharaPopup" );
                break;

            //子分購入
            case "AutoProd":
                if( !VelriNex.App.isTutorial[(int)VelriNex.TUTORIAL_GROUP.FIRST] )
                {
                    if (TutorialController.progress != 10 ) { return; }

                    GameObject.Find("TutorialController").SendMessage("OnReceive", "Check_10");
                }

                VelriNex.App.selectPopupCharaMode = "walk";
                VelriNex.App.selectPopupCharaType = 0;
                // IDs 0 and 1 are taken by HP and Tap, so category 0 maps to ID 2; an unparsable
                // category gives 0 and then 2.
                int.TryParse(cate, out VelriNex.App.selectPopupCharaID);
                VelriNex.App.selectPopupCharaID += 2;

                VelriNex.Util.CreatePopup( "Prefab/Popup/CharaPopup" ,"CharaPopup" );
                break;

            //ボス購入
            case "Boss":
                VelriNex.App.selectPopupCharaMode = "walk";
                VelriNex.App.selectPopupCharaType = 1;
                int.TryParse(cate, out VelriNex.App.selectPopupCharaID);
                Debug.Log(string.Format("{0} += {1}", VelriNex.App.selectPopupCharaID, VelriNex.App.charaNum.Length));
                // Boss IDs follow the charaNum entries, so with 5 entries category 1 becomes ID 6.
                VelriNex.App.selectPopupCharaID += VelriNex.App.charaNum.Length;

                VelriNex.Util.CreatePopup( "Prefab/Popup/BossPopup", "BossPopup");
                break;
        }
    }


    // Use this for initialization
    void Start()
    {
        name = GetType().ToString();
        status = CharaShopController_STATUS.MAIN;
        charaShopView = gameObject.GetComponent<CharaShopView>();
        oldStatus = CharaShopController_STATUS.NONE;
    }

    void Update()
    {
        switch( status )
        {
            case CharaShopController_STATUS.NONE:
                break;

            case CharaShopController_STATUS.MAIN:
                if( status != oldStatus )
                {
                    // Runs only on the first MAIN frame, because oldStatus is updated at the end
                    // of Update.
                    charaShopView.InitMain();
                }
                charaShopView.UpdateMain();
                break;

            //
            //チュートリアル用A
            //
            case CharaShopController_STATUS.SCROLL_JUMP1:
                Vector3 pos = transform.localPosition;

                if( Mathf.Abs( pos.y - SCROLL_JUMP1_Y ) <= 1 )
                {
                    status = CharaShopController_STATUS.MAIN;
                }
                // Each frame moves a tenth of the remaining distance, so from y 0 the steps are
                // 24, then 21.6, and so on; MAIN resumes once within one unit, after this final
                // step.
                pos += new Vector3( 0 , ( SCROLL_JUMP1_Y - pos.y ) / 10.0f , 0 );
                transform.localPosition = pos;
                break;

            //
            //チュートリアル用B
            //
            case CharaShopController_STATUS.SCROLL_JUMP2:
                pos = transform.localPosition;

                if( Mathf.Abs( pos.y - SCROLL_JUMP2_Y ) <= 1 )
                {
                    status = CharaShopController_STATUS.MAIN;
                }
                pos += new Vector3( 0 , ( SCROLL_JUMP2_Y - pos.y ) / 10.0f , 0 );
                transform.localPosition = pos;
                break;
        }

        // Updating after the switch lets every branch detect a newly set status on the following
        // frame.
        if( status != oldStatus )
        {
            oldStatus = status;
        }
    }

    void UpdateNONE()
    {

    }
}
