/*
 * Runs the title screen as a small state machine over TitleModel and TitleView on the same object.
 * It starts in LOADING, moves to TITLE and enables the view once the model reports isInited, and a
 * Bt_Bg tap while in TITLE switches to NONE and loads the Main scene. Init waits for InputManager2
 * and wires its release callback to send OnTouch to the released object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TitleController : MonoBehaviour , IEventSystemHandler , IRecieverMessage {

	public TITLE_STATUS status;
	private TITLE_STATUS oldStatus;

	private TitleView titleView;
	private TitleModel titleModel;

	private string objectName = "TitleView";

	public enum TITLE_STATUS {
		LOADING,
		TITLE,
		MENU,
		SHOP,
		NONE,
	}

	public void OnRecieve(string callFuncName , GameObject sender , string param ) {
		UnityEngine.Debug.Log( string.Format( "callFuncName:"+callFuncName+", sender:"+sender+", param:"+param+string.Empty  ) );
		if ( status == TITLE_STATUS.TITLE ) {
			if ( sender.name == "Bt_Bg" ) {
				// NONE matches no case in Update and fails the TITLE check here, so repeat taps do
				// nothing.
				status = TITLE_STATUS.NONE;
				Application.LoadLevel("Main");
                Camera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
                // The camera found by the MainCamera tag is moved to a fixed position.
                cam.transform.position = new Vector3( 5520 , -8300 , -15 );
			}
		}
	}

	void Start () {
		gameObject.name = objectName;
		status = TITLE_STATUS.LOADING;
		oldStatus = TITLE_STATUS.LOADING;
		titleView = GetComponent<TitleView>();
		titleModel = GetComponent<TitleModel>();
		StartCoroutine( Init() );
	}

	IEnumerator Init() {
        // Waits one frame at a time until InputManager2.instance exists before assigning
        // callbacks.
        while (InputManager2.instance == null) {
            yield return null;
        }
        // Down, hold and idle callbacks are empty delegates; only release does work.
        InputManager2.instance.OnButtonDown = delegate (GameObject obj) {

		};

		// ボタンをおしてるとき
		InputManager2.instance.OnButtonOn = delegate (GameObject obj) {
		};

		// ボタンが押されてない
		InputManager2.instance.OnButtonOff = delegate () {
		};

		// ボタンから指をはなした
		InputManager2.instance.OnButtonUp = delegate (GameObject obj) {
			// DontRequireReceiver lets objects without an OnTouch method be released silently.
			obj.SendMessage( "OnTouch" , SendMessageOptions.DontRequireReceiver );
		};
	}

	void Update () {
		switch (status) {
		case TITLE_STATUS.LOADING :
			if ( titleModel.isInited == false ) return;
			status = TITLE_STATUS.TITLE;
			titleView.Init();
			break;
		case TITLE_STATUS.TITLE  :
			if ( oldStatus != status ) {
			}
			break;
		}
		oldStatus = status;
	}
}
