/*
 * Turns mouse clicks and screen touches on 2D colliders into game actions, with per-scene handlers
 * doing the work. Each frame, Update checks the App flags and then picks MultiTouch when two or
 * more touches are down, or SingleTouch otherwise. Both paths raycast at the press and store the
 * hit object in the shared fields obj, objname and root. They then dim the object's sprite and
 * play its sound. At release they raycast again, and only when the release lands on the same
 * object do they call the handler that sceneMap holds for App.sceneName. HomeScene passes each
 * release to Footer and to a chain of popup handlers. Each popup handler acts only when root's
 * parent carries its popup's name, buying through CostCheck and GetResultItem, posting shares, or
 * closing through PermitDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using VelriNex;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Advertisements;
using com.noah.sdk;


/// <summary>
/// One persistent instance, kept by Awake. Its public On methods are entry points that other
/// objects call to open popups or start a story.
/// </summary>
public class InputManager : MonoBehaviour {
	
	/// <summary>
	/// Set by the first Awake to run. Any later copy destroys its own GameObject, so this keeps
	/// pointing at the survivor across scene loads.
	/// </summary>
	public static InputManager instance = null;
	
	// ボタンやデフォルトボタンは同時押し不可
	[SerializeField]
	[Header("マルチタップ可能なオブジェクト.")]
	private string[] MultiTouchObj = { "TouchProd" };
	
	/// <summary>
	/// Matched against obj.name exactly. A match sets isNoResponseObj, so TouchBeginBehaviour skips
	/// halving alpha and TouchEndBehaviour skips restoring it.
	/// </summary>
	[Header("タッチしても半透明にしないオブジェクト.")]
	[SerializeField]
	private string[] NoResponseObj = { "Filter", "bg_white", "Splash", "bg_story_mes", "TouchProd" };
	
	/// <summary>
	/// The three sound lists are checked in separate loops, so a name listed in more than one of
	/// them plays each of those sounds on the same press.
	/// </summary>
	[Header("タッチ効果音鳴らすオブジェクト.")]
	[SerializeField]
	private string[] TOUCH_SE_ResponseObj = { "TouchProd"} ;

	[Header("OK効果音鳴らすオブジェクト.")]
	[SerializeField]
	private string[] OK_SE_ResponseObj = { "bt_shaer", "bt_review" } ;

	[Header("Cancel効果音鳴らすオブジェクト.")]
	[SerializeField] 
	private string[] CANCEL_SE_ResponseObj = { "bt_close" } ;

	/// <summary>
	/// Whitelist that PermitDestroy checks by exact GameObject name. A window or popup whose name
	/// is not listed is left alone even when its close button calls PermitDestroy.
	/// </summary>
	[Header("InputManagerが消してもいいオブジェクト.")]
	[SerializeField]
	private string[] PermitDeleteObj = {"CharaPopup", "SharePopup", "ShareBoostPopup", "ReviewPopup", "ItemPopup", "NextStagePopup", "GameOverPopup", "BossPopup", "Console" ,"TutorialPopup" };

	private Vector3[] nowTouchPos = new Vector3[10];

	/// <summary>
	/// Footer buttons ignored at press while any of the four App animation flags is set.
	/// SingleTouch returns before OnTouch, dimming or sound for them.
	/// </summary>
	private string[] cantPushButtonsOnSpecialEvent = { "bt_home", "bt_shop", "bt_history", "bt_share" };

	/// <summary>
	/// Per-finger slots indexed by the touch's position in Input.touches, capped at 10. A slot
	/// keeps the object pressed by that finger until a release elsewhere clears it.
	/// </summary>
	public GameObject[] multi = new GameObject[10];
	public string[] multiName = new string[10];
	public GameObject[] multiRoot = new GameObject[10];

	/// <summary>
	/// The object being handled right now. Scene and popup handlers read obj, objname and root
	/// instead of taking parameters, so these must be set before any handler runs.
	/// </summary>
	public GameObject obj;
	public string objname;
	/// <summary>
	/// Parent of obj. Popup handlers compare the name of root's parent with their popup name, while
	/// Footer compares root's own name.
	/// </summary>
	public GameObject root;




	private GameObject console;


	public GameObject uieventObj;

	/// <summary>
	/// Worked out per press in TouchBeginBehaviour and read again at release, so dimming and
	/// restoring apply to the same obj.
	/// </summary>
	public bool isNoResponseObj = false;

	private Ray ray;
	private RaycastHit2D hit;
	private Ray rayUp;
	private RaycastHit2D hitUp;
	


	/// <summary>
	/// Pool of touch effects. SingleTouch takes one on every press, hit or miss, and moves it to
	/// the touch point.
	/// </summary>
	public UtilPrefabPool Group_Hit;

	/// <summary>
	/// Maps a scene name to its handler. On a matched release the map is indexed with
	/// App.sceneName, so a scene name missing from it throws KeyNotFoundException there.
	/// </summary>
	private Dictionary<string, SomeScene> sceneMap;
	
	private delegate void SomeScene();

	public Vector3 nowTouchPosSingle;
	public string nowPopupName;

	/// <summary>
	/// Static count of footer window presses. Footer shows an interstitial once it reaches the
	/// server threshold and then resets it to 0.
	/// </summary>
	private static int adCounterOnFooterButton;
	

	/// <summary>
	/// Destroys obj only when its name is in PermitDeleteObj, and returns at once on null. While
	/// the first tutorial is running, CharaShopCanvas and CharaPopup are refused before the list is
	/// even checked.
	/// </summary>
	private void PermitDestroy(GameObject obj) {
		// nullなら処理しない
		if (obj == null) {
			return;
		}
		// チュートリアル中は、Shopを消さない
		if (!App.isTutorial [(int)TUTORIAL_GROUP.FIRST]) {
			if (obj.name == "CharaShopCanvas" || obj.name == "CharaPopup") {
				return;
			}
		}

		bool permit = false;
		foreach(string permitObj in PermitDeleteObj) {
			if (permitObj == obj.name) {
				permit = true;
				break;
			}
		}

		if (permit) {
			Destroy(obj);
		}
	}
	// Use this for initialization
	void Awake () {
		// インスタンスが生成済みだったら自分を削除して終了.
		if( instance != null ) {
			// A copy coming from a reloaded scene destroys its whole GameObject, not just this
			// component, and skips registration.
			Destroy( this.gameObject );
			return;
		}
		
		// このオブジェクトはシーンが変わっても破棄しない.
		DontDestroyOnLoad( this.gameObject );
		
		// 自分を登録して終了.
		instance = this;
		
		isNoResponseObj = false;

		ray = new Ray();
		hit = new RaycastHit2D();


		// 各シーンのタッチ処理内容
		
		
		sceneMap = new Dictionary<string, SomeScene>();
		
		// Only these four scene names get handlers. ShopScene and HistoryScene are empty, so a
		// release there changes only the touch visuals.
		sceneMap["HomeScene"] = HomeScene;
		
		sceneMap["ShopScene"] = ShopScene;
		
		sceneMap["HistoryScene"] = HistoryScene;
		
		sceneMap["StoryModeScene"] = StoryModeScene;
		
		
		
	}



	// タッチ始めの処理
	void TouchBeginBehaviour() {
			
		
		// Reset on every press so the flag reflects only the current obj.
		isNoResponseObj = false;
		foreach(string responseObj in NoResponseObj) {
			if (obj.name == responseObj) {
				isNoResponseObj = true;
				break;
			}
		}
		
		
		if(!isNoResponseObj){
			SpriteRenderer objSprRender = obj.GetComponent<SpriteRenderer>();
			if(objSprRender){
				Color c = objSprRender.color;
				// Halves the current alpha, for example 1.0 becomes 0.5. TouchEndBehaviour later
				// sets alpha to 1.0 instead of doubling it back, so a sprite that started at 0.6
				// ends at 1.0.
				c.a /= 2;
				objSprRender.color = c;
			}
		}
		
		
		
		
		//--------------------------------------
		// 効果音鳴らす判定.
		//--------------------------------------
		
		bool se = false;
		// Plays the touch sound when the name matches. The OK and cancel lists below are tested
		// the same way, each with se reset first.
		foreach(string responseObj in TOUCH_SE_ResponseObj) {
			if (obj.name == responseObj) {
				se = true;
				break;
			}
		}
		
		if (se) {
			SoundManager.instance.Play ("se/touch.mp3", false, false);

		}
		
		
		se = false;
		foreach(string responseObj in OK_SE_ResponseObj) {
			if (obj.name == responseObj) {
				se = true;
				break;
			}
		}
		
		if (se) {
			SoundManager.instance.Play ("se/ok.wav", false, false);
		}
		
		
		se = false;
		foreach(string responseObj in CANCEL_SE_ResponseObj) {
			if (obj.name == responseObj) {
				se = true;
				break;
			}
		}
		
		if (se) {
			SoundManager.instance.Play ("se/cancel.wav", false, false);
		}

			
	}
	

	// プッシュ中の挙動
	void TouchingBehaviour() {
		
		
		
	}


	// タッチ終了の挙動
	void TouchEndBehaviour (){
		
		// TouchProd's scale is put back to 1 on every release, whatever it was changed to while
		// pressed.
		if(objname == "TouchProd"){
			obj.transform.localScale = new Vector3(1f,1f,1f);
		}
		
		

		// Uses the isNoResponseObj value set at press, so the restore only touches sprites that
		// were dimmed.
		if(!isNoResponseObj){
			SpriteRenderer objSprRender = obj.GetComponent<SpriteRenderer>();
			if(objSprRender){
				Color c = objSprRender.color;
				c.a = 1.0f;
				objSprRender.color = c;
			}
		}


	}

	// シングルタッチ用
	void SingleTouch() {
		// タッチ開始
		if (Input.GetMouseButtonDown (0)) {

			// テスト用　2次元オブジェクトのみ対象となりますので注意して下さい
			
			App.isTouchClock = true;
			
			// Cleared on every press so a miss leaves no stale target. The release branch then
			// sees obj as null and cancels.
			obj = null;
			objname = string.Empty;

			
			// Ray from the main camera. Its origin and direction are cut down to 2D for
			// Physics2D.Raycast, so only 2D colliders can be hit.
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			hit = Physics2D.Raycast(new Vector2(ray.origin.x,ray.origin.y),new Vector2(ray.direction.x,ray.direction.y));
			
			
			
			
			Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			GameObject AeffHit;
			
			// 透過エフェクトキャッシュの呼び出し.
			AeffHit = Group_Hit.GetInstance();
			
			if(AeffHit != null) {
				
				AeffHit.transform.position = new Vector3(touchWorldPos.x, touchWorldPos.y, -9f);
				
			}
			
			if (hit) {
				
				obj = hit.collider.gameObject;
				objname = obj.name;

				// A hit object with no parent is dropped: obj is cleared so no visuals or handler
				// run. objname still keeps the name.
				if(obj.transform.parent == null) {
					obj = null;
					return;
				}

				root = obj.transform.parent.gameObject;
				
				
				if (obj) {
					// During the four App animations the blocked footer buttons get no OnTouch or
					// visuals, but obj stays set. A matching release still reaches the scene
					// handler, where Footer returns on the same flags.
					if(App.isNextStageAnim || App.isGameOverAnim || App.isRetryStageAnim || App.isStoryModeAnim) {
						for(int i = 0; i < cantPushButtonsOnSpecialEvent.Length; i++) {
							if(cantPushButtonsOnSpecialEvent[i] == objname) {
								return;
							}
						}
					}					
					// OnTouch is sent to every script on obj with DontRequireReceiver, so an
					// object without that method causes no error.
					obj.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
					
					nowTouchPosSingle = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					TouchBeginBehaviour();
					
					
				}
				
			}
			
		}else {
			// In single-touch mode isTouchClock is true only on the frame of the press.
			App.isTouchClock = false;
		}
		
		// タッチ中
		if (Input.GetMouseButton(0) && obj) {
			TouchingBehaviour();
		}
		
		// タッチ終了
		if(Input.GetMouseButtonUp (0)) {

				// テスト用　2次元オブジェクトのみ対象となりますので注意して下さい
				rayUp = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Second raycast at the release point. The handler runs only if this hits the same
				// GameObject as the press, so dragging off a button cancels it.
				hitUp = Physics2D.Raycast(new Vector2(rayUp.origin.x,rayUp.origin.y),new Vector2(rayUp.direction.x,rayUp.direction.y));
				
				if (obj) {
					// Visuals are restored before the match test, so a cancelled press still gets
					// its alpha back.
					TouchEndBehaviour();
				}
				
				if (hitUp) {
					// タッチ開始地点とタッチ終了地点が異なっていたら無効化
					if (obj != hitUp.collider.gameObject) {
						obj = null;
					}else {
						// The handler reads the obj, objname and root stored at press.
						sceneMap[App.sceneName]();
					}
				}else {
					// Releasing over empty space cancels the press.
					obj = null;
				}
		}
	}
	
	// マルチタッチ用
	void MultiTouch() {
		// Handles at most 10 touches, the size of the multi, multiName and multiRoot arrays.
		for(int i = 0; i < Input.touches.Length && i < 10; i++) {
			Touch _t = Input.touches[i];
			
			// タッチ開始
			if (_t.phase == TouchPhase.Began) {
				App.isTouchClock = true;
				ray = Camera.main.ScreenPointToRay(_t.position);
				
				hit = Physics2D.Raycast(new Vector2(ray.origin.x,ray.origin.y),new Vector2(ray.direction.x,ray.direction.y));

				if (hit) {
					// In this mode only MultiTouchObj names are tracked. Any other hit is skipped
					// with no visuals, sound or slot.
					bool multiOk = false;
					foreach(string multiObj in MultiTouchObj) {
						if (hit.collider.gameObject.name == multiObj) {
							multiOk = true;
							break;
						}
					}
					
					// マルチタッチできないオブジェクトが押されていたら終了
					if (!multiOk) {
						continue;
					}
					
					multi[i] = hit.collider.gameObject;
					multiName[i] = multi[i].name;
					
					if (multi[i].transform.parent == null) {
						multi[i] = null;
						continue;
					}
					multiRoot[i] = multi[i].transform.parent.gameObject;
					
					if (multi[i]) {
						// Copies the slot into the shared single fields, so TouchBeginBehaviour
						// and the scene handler see the same state as in single-touch mode.
						obj = multi[i];
						objname = multiName[i];
						root = multiRoot[i];
						// ここからタッチ開始時の処理を入れます


						nowTouchPosSingle = Camera.main.ScreenToWorldPoint(_t.position);
						TouchBeginBehaviour();
						
					}
				}
			}
			
			// タッチ中
			if (_t.phase == TouchPhase.Stationary || _t.phase == TouchPhase.Moved) {
				if (multi[i]) {
					obj = multi[i];
					objname = multiName[i];
					root = multiRoot[i];
					TouchingBehaviour();
					
				}
			}
			
			// タッチ終了
			if (_t.phase == TouchPhase.Ended) {
				rayUp = Camera.main.ScreenPointToRay(_t.position);
				hitUp = Physics2D.Raycast(new Vector2(rayUp.origin.x,rayUp.origin.y),new Vector2(rayUp.direction.x,rayUp.direction.y));
				// Visuals for this finger's object are restored before the release target is
				// checked.
				if (multi[i]) {
					obj = multi[i];
					objname = multiName[i];
					root = multiRoot[i];
					TouchEndBehaviour();
					
				}
				
				// A release that ends on an object not in MultiTouchObj hits the continue before
				// the mismatch clear, so multi[i] keeps its object.
				if (hitUp) {
					// マルチタッチできないオブジェクト以外はとりあえず無視する
					bool multiOk = false;
					foreach(string multiObj in MultiTouchObj) {
						if (hitUp.collider.gameObject.name == multiObj) {
							multiOk = true;
							break;
						}
					}
					
					// マルチタッチできないオブジェクトが押されていたら終了
					if (!multiOk) {
						continue;
					}
					
					// タッチ開始地点とタッチ終了地点が異なっていたら無効化
					if (multi[i] != hitUp.collider.gameObject) {
						multi[i] = null;
					}else {
						// obj and objname were just copied from multi[i] above, and the handler
						// acts on them.
						sceneMap[App.sceneName]();
					}
				}else {
					multi[i] = null;
				}
			}
			
			
		}
	}

	private void Update () {

		// Input is ignored entirely until App.isInit is set and after App.isFinish is set.
		if (!App.isInit) {
			return;
		}
		
		if (App.isFinish) {
			return;
		}

		// Mirrors the current popup's name, or empty when no popup is open.
		if (App.nowPopupObj != null) {
			nowPopupName = App.nowPopupObj.name;
		} else {
			nowPopupName = string.Empty;
		}

		// Two or more touches switch to MultiTouch. One touch or a mouse goes to SingleTouch,
		// which reads the mouse button API.
		if(Input.touchCount >= 2) {
			MultiTouch();

		}else {
			SingleTouch();
		}
		
	}



	/////////////////////////////////
	////ホーム画面
	////////////////////////////////


	private void HomeScene() {

		// Footer runs first. Each popup handler after it returns unless root's parent has its
		// popup's name, so only the handler for the popup that holds the released button acts.
		Footer();

		

		// bt_close closes the current window only when no popup is open above it.
		if (App.nowWindowObj != null && App.nowPopupObj == null && objname == "bt_close") {
			PermitDestroy(App.nowWindowObj);
		}

		CharaPopup();
		SharePopup();
		NextStagePopup();
		GameOverPopup();
		BossPopup();
		ItemPopup();
		SharePopup();
		ReviewPopup();
		FreePopup();
		IABPopup();
		ShareBoostPopup();

		// These three checks close the window when bt_close sits directly under a canvas with one
		// of these names, even with a popup open.
		if (objname == "bt_close" && root.name == "CharaShopCanvas") {
			PermitDestroy(App.nowWindowObj);
		}

		if (objname == "bt_close" && root.name == "ShopCanvas") {
			PermitDestroy(App.nowWindowObj);
		}
		if (objname == "bt_close" && root.name == "HistoryCanvas") {
			PermitDestroy(App.nowWindowObj);
		}

	}
	

	/// <summary>
	/// The story is set up before the scene transition is requested.
	/// </summary>
	public void OnHistory(int n) {
		int storyID = n;
		StoryController.instance.StoryInit(storyID);
		CameraUtility.instance.SceneTrans("StoryModeScene");

	}

	/// <summary>
	/// n is offset by one into App.item. Column 1 is the attribute code: 4 loads the boost layout,
	/// anything else or a failed parse loads the plain one. Both pass ItemPopup as the name.
	/// </summary>
	public void OnBuyItem(int n) {
		App.selectPopupItemID = n + 1;
		string[] item = App.item[App.selectPopupItemID];

		int attributeCode = 0;
		int.TryParse (item[1], out attributeCode);
		if (attributeCode == 4) {
			Util.CreatePopup("Prefab/Popup/BoostPopup", "ItemPopup");

		} else {
			Util.CreatePopup("Prefab/Popup/ItemPopup", "ItemPopup");
		}


	}

	public void OnReview() {
		Util.CreatePopup("Prefab/Popup/ReviewPopup", "ReviewPopup");
		
	}

	public void OnShareBoost() {
		Util.CreatePopup("Prefab/Popup/ShareBoostPopup", "ShareBoostPopup");
		
	}
	
	public void OnFree() {
		Util.CreatePopup("Prefab/Popup/FreePopup", "FreePopup");

	}
	
	/// <summary>
	/// Passes FreePopup as the second argument, the same as OnFree.
	/// </summary>
	public void OnSale() {
		Util.CreatePopup("Prefab/Popup/IABPopup", "FreePopup");
		
	}

	private void ShopScene() {
	}
	
	private void HistoryScene() {
	}
	
	
	private void StoryModeScene() {
		
		// Share buttons in a share popup are handled before the story buttons.
		SharePopup();
		
		// ストーリーメッセージ欄がタッチされた場合.
		if (objname == "bg_story_mes") {
			// Only raises the flag; nothing here lowers it.
			App.isMesBoxClick = true;
		
		} else if (objname == "bt_skip") {
			// bt_skip ends the story through the story controller.
			StoryController.instance.StoryEnd();
		}
		
	}


	/// <summary>
	/// Buttons sit two levels below the popup: obj under root, and root under the popup object. A
	/// root with no parent ends the check at once.
	/// </summary>
	private void CharaPopup() {

		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がキャラポップアップでない場合は終了する
		if (root.transform.parent.gameObject.name != "CharaPopup") {
			return;
		}	
		
		if (objname == "bt_buy") {

			// In the first tutorial bt_buy passes only at progress 11, 14 or 17, each tied to a
			// selection: ID 2 at 11, ID 1 at 14, ID 0 at 17. At progress 11 with ID 2, Check_11,
			// Check_14 and Check_17 are all sent, because each later ID test only applies at its
			// own progress.
			if (!App.isTutorial [(int)TUTORIAL_GROUP.FIRST]) {
				// チュートリアル中で、ボタンタッチの進行値に達していない場合はreturn.
				if (TutorialController.progress != 11 &&
				    TutorialController.progress != 14 &&
				    TutorialController.progress != 17) {
					return;
				}
				
				// タッチの進行値が11（アルバイト1を買う）
				if (TutorialController.progress == 11 && App.selectPopupCharaID != 2) {
					return;
				}
				GameObject.Find("TutorialController").SendMessage("OnReceive", "Check_11");
				// タッチの進行値が14（アルバイト2を買う）
				if (TutorialController.progress == 14 && App.selectPopupCharaID != 1) {
					return;
				}
				GameObject.Find("TutorialController").SendMessage("OnReceive", "Check_14");
				// タッチの進行値が17（社員を買う）
				if (TutorialController.progress == 17 && App.selectPopupCharaID != 0) {
					return;
				}
				GameObject.Find("TutorialController").SendMessage("OnReceive", "Check_17");
			}


			// 選択中のキャラデータ数
			long selectCharaNum = App.charaNum[App.selectPopupCharaID];
			
			// Row of App.chara for the selection. Column 2 feeds both Calc.CostChara here and
			// Calc.GetCharaDamage below, and column 6 is the owned-count limit.
			string[] selectChara = App.chara [App.selectPopupCharaID];
			// 選択中のキャラの制限値
			int charaMax = 0;
			int.TryParse(selectChara[6], out charaMax);
			
			// 置ける数を超えない場合
			if (-1 == charaMax) {
				// -1 means no limit. A failed parse leaves 0, so selectCharaNum < 0 fails and
				// every buy plays NotBuyAnim.
				charaMax = int.MaxValue;
			}
			if (selectCharaNum >= 0 && selectCharaNum < charaMax) {
				double buyPrice = 0;
				double selectCharaDamage = 0;
				
				double.TryParse (selectChara [2], out buyPrice);
				double.TryParse (selectChara [3], out selectCharaDamage);
				// The price is scaled by the owned count and the character ID through Calc.
				buyPrice = Calc.CostChara(buyPrice, selectCharaNum, App.selectPopupCharaID);
				
				// 購入できた
				if (CostCheck (selectChara, buyPrice, 11)) {
					
					// By this point CostCheck has taken the cost and applied column 11's reward.
					// The next entry is raised to 0 if it is at or below COST_NONE, and the one
					// after to COST_NONE if below it. For example, with 10 entries and ID 3,
					// charaNum[4] and charaNum[5] are checked. For the second-to-last ID only the
					// last is checked.
					if (App.selectPopupCharaID == (App.charaNum.Length - 2)) {
						if (App.charaNum[(App.charaNum.Length - 1)] <= ConstValue.COST_NONE) {
							App.charaNum[(App.charaNum.Length - 1)] = 0;
						}
					} else if (App.selectPopupCharaID <= (App.charaNum.Length - 3)) {
						if (App.charaNum[(App.selectPopupCharaID + 1)] <= ConstValue.COST_NONE) {
							App.charaNum[(App.selectPopupCharaID + 1)] = 0;
						}
						if (App.charaNum[(App.selectPopupCharaID + 2)] <= (ConstValue.COST_NONE - 1)) {
							App.charaNum[(App.selectPopupCharaID + 2)] = ConstValue.COST_NONE;
						}
						
					} 
					// 完了後ポップアップ閉じる
					if (!App.isTutorial [(int)TUTORIAL_GROUP.FIRST]) {
						// Outside the first tutorial the popup closes after a buy. During it, the
						// popup stays open.
						Destroy (App.nowPopupObj);
					}
					
					// A count of exactly 1 after the buy marks the first purchase of this
					// character and raises charaClassNum.
					if (App.charaNum[App.selectPopupCharaID] == 1) {
						Debug.Log ("初めて" + App.selectPopupCharaID + "を購入した.");
						App.charaClassNum ++;
					}
					double charaDamage = 0;
					double.TryParse (App.chara[App.selectPopupCharaID][2], out charaDamage);
					// Recomputes this character's speed from the new count and clears
					// isUpdatedCharaSpeed, the same as the charaNum reward in GetResultItem.
					App.charaSpeed[App.selectPopupCharaID]	= Calc.GetCharaDamage ((long)App.selectPopupCharaID, App.charaNum[App.selectPopupCharaID], charaDamage);
					App.isUpdatedCharaSpeed = false;	
					ReviewManager.instance.CheckPoint_CharaBuy(App.selectPopupCharaID,App.charaNum[App.selectPopupCharaID]);
					// 子分(自動生産)は雇った人数でインタースティシャル
					if (App.selectPopupCharaID >= 2) {
						AdManager.ins.ShowAutoProdInter(App.charaNum[App.selectPopupCharaID]);
					}
					
				} else {
					App.nowPopupObj.SendMessage ("NotBuyAnim");
				}
			} else {
				// 置けない数を超えている場合、NotBuy演出
				Debug.Log ("制限にひっかかりました:" + selectCharaNum);
				
				App.nowPopupObj.SendMessage ("NotBuyAnim");
			}
			
		}
		
		if (objname == "bt_popup_allowL") {
			// Left steps the mode walk→dead→atk→walk and right steps it the other way. A mode
			// outside these three leaves everything unchanged.
			switch (App.selectPopupCharaMode) {
			case "walk":		
				GameObject.Find ("CharaPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteWalk");
				App.selectPopupCharaMode = "dead";
				break;
			case "atk":	
				GameObject.Find ("CharaPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteAttack");
				App.selectPopupCharaMode = "walk";
				break;
			case "dead":
				GameObject.Find ("CharaPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteDestroy");
				App.selectPopupCharaMode = "atk";
				break;
				
			}
			
		}else if (objname == "bt_popup_allowR") {
			switch (App.selectPopupCharaMode) {
			case "walk":	
				GameObject.Find ("CharaPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteAttack");
				App.selectPopupCharaMode = "atk";
				break;
			case "dead":	
				GameObject.Find ("CharaPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteWalk");
				App.selectPopupCharaMode = "walk";
				break;
			case "atk":
				GameObject.Find ("CharaPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteDestroy");
				App.selectPopupCharaMode = "dead";
				break;
			}
		}
		
		// Only share_01 sets isPostBoost in this popup.
		if (objname == "share_01") {
			App.isPostBoost = true;
			// Underscores and the letter v are stripped from the evolution string, and an empty
			// result becomes 0. For example, ID 3 with no evolution posts Image/chara/3/0.
			string evoNum = App.JudgeCharaEvo(App.selectPopupCharaID).Replace ("_", string.Empty).Replace ("v", string.Empty);
			if (evoNum == string.Empty) {
				evoNum = "0";
			}
			SNSManager.instance.SetSNSImage(string.Format("Image/chara/{0}/{1}", App.selectPopupCharaID, evoNum));
			SNSManager.instance.PostToFacebook();

		} else if (objname == "share_02") {
			string evoNum = App.JudgeCharaEvo(App.selectPopupCharaID).Replace ("_", string.Empty).Replace ("v", string.Empty);
			if (evoNum == string.Empty) {
				evoNum = "0";
			}
			SNSManager.instance.SetSNSImage(string.Format("Image/chara/{0}/{1}", App.selectPopupCharaID, evoNum));
			SNSManager.instance.PostToTwitter();

		} else if (objname == "share_03") {
			string evoNum = App.JudgeCharaEvo(App.selectPopupCharaID).Replace ("_", string.Empty).Replace ("v", string.Empty);
			if (evoNum == string.Empty) {
				evoNum = "0";
			}
			SNSManager.instance.SetSNSImage(string.Format("Image/chara/{0}/{1}", App.selectPopupCharaID, evoNum));
			SNSManager.instance.PostToLINE();

		} else if (objname == "bt_close") {

			// Only closes if CharaPopup passes PermitDestroy, which the first tutorial refuses.
			PermitDestroy(App.nowPopupObj);
		}
		
	}


	
	
	
	/// <summary>
	/// Same arrow and share handling as CharaPopup, aimed at the BossPopup sprite path and still
	/// keyed on selectPopupCharaID.
	/// </summary>
	private void BossPopup() {
		
		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がボスポップアップでない場合は終了する
		if (root.transform.parent.gameObject.name != "BossPopup") {
			return;
		}
		
		
		if (objname == "bt_popup_allowL") {
			switch (App.selectPopupCharaMode) {
			case "walk":		
				GameObject.Find ("BossPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteWalk");
				App.selectPopupCharaMode = "dead";
				break;
			case "atk":	
				GameObject.Find ("BossPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteAttack");
				App.selectPopupCharaMode = "walk";
				break;
			case "dead":
				GameObject.Find ("BossPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteDestroy");
				App.selectPopupCharaMode = "atk";
				break;
				
			}
			
		}else if (objname == "bt_popup_allowR") {
			switch (App.selectPopupCharaMode) {
				case "walk":	
				GameObject.Find ("BossPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteAttack");
					App.selectPopupCharaMode = "atk";
					break;
				case "dead":	
				GameObject.Find ("BossPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteWalk");
					App.selectPopupCharaMode = "walk";
					break;
				case "atk":
				GameObject.Find ("BossPopup/AnimRoot/bg_chara").SendMessage ("ChangeSpriteDestroy");
					App.selectPopupCharaMode = "dead";
					break;
			}
		}
		
		
		if (objname == "share_01") {
			App.isPostBoost = true;
			string evoNum = App.JudgeCharaEvo(App.selectPopupCharaID).Replace ("_", string.Empty).Replace ("v", string.Empty);
			if (evoNum == string.Empty) {
				evoNum = "0";
			}
			SNSManager.instance.SetSNSImage(string.Format("Image/chara/{0}/{1}", App.selectPopupCharaID, evoNum));
			SNSManager.instance.PostToFacebook();
			
		} else if (objname == "share_02") {
			string evoNum = App.JudgeCharaEvo(App.selectPopupCharaID).Replace ("_", string.Empty).Replace ("v", string.Empty);
			if (evoNum == string.Empty) {
				evoNum = "0";
			}
			SNSManager.instance.SetSNSImage(string.Format("Image/chara/{0}/{1}", App.selectPopupCharaID, evoNum));
			SNSManager.instance.PostToTwitter();
			
		} else if (objname == "share_03") {
			string evoNum = App.JudgeCharaEvo(App.selectPopupCharaID).Replace ("_", string.Empty).Replace ("v", string.Empty);
			if (evoNum == string.Empty) {
				evoNum = "0";
			}
			SNSManager.instance.SetSNSImage(string.Format("Image/chara/{0}/{1}", App.selectPopupCharaID, evoNum));
			SNSManager.instance.PostToLINE();
			
		} else if (objname == "bt_close") {
			
			PermitDestroy(App.nowPopupObj);
		}
		
	}


	/// <summary>
	/// Checks User.chip locally, then asks ChipAPI to charge the cost. On success it applies the
	/// reward string under lang key boost_popup_get_ plus the ID. The callback gets the server
	/// result, or false at once when chips are short.
	/// </summary>
	private void CostCheckOnBoostPopup(int cost, int bt_buyID, Action<bool> callback){
		if (User.chip >= cost) {
			
			ServerManager.instance.ChipAPI("buy", -cost, (res) => {
				if(res) {
					GetResultItem(App.GetLang("boost_popup_get_" + bt_buyID));
				
					callback(true);
				} else {
					callback(false);
				}
				
			});
			
			
		}else {
			Debug.Log("購入できませんでした." + User.chip + "/" + cost);
			callback(false);
		}
		
	}
	

	private void ItemPopup() {
		

		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がアイテムポップアップでない場合は終了する
		if (root.transform.parent.gameObject.name != "ItemPopup") {
			return;
		}
		
		// IndexOf matches both bt_buy and bt_buy_N. The suffix after bt_buy_ parses to N, while
		// plain bt_buy leaves "bt_buy", fails to parse and gives 0. So bt_buy_2 charges
		// boost_popup_cost_2, and plain bt_buy takes the branch below.
		if (objname.IndexOf ("bt_buy") >= 0) {
			
			int bt_buyID = 0;
			int boostCost = 0;
			int.TryParse(objname.Replace("bt_buy_", string.Empty), out bt_buyID);
			Debug.Log("bt_buy:" + bt_buyID);
			if(bt_buyID >= 1) {
				int.TryParse(App.GetLang("boost_popup_cost_" + bt_buyID), out boostCost);
				CostCheckOnBoostPopup(boostCost , bt_buyID, (boostPopupRes) => {
					if (boostPopupRes) {
						if (App.boostTimer > 0) {
							App.isUpdatedCharaSpeed = false;
						}

						Debug.Log("仮想通貨消費系商品購入後ポップアップ閉じる");
						PermitDestroy(App.nowPopupObj);
					}else {
						App.nowPopupObj.SendMessage("NotBuyAnim");
					}
				});
				
			}else if (objname == "bt_buy"){
				// Item row columns: 1 is the attribute code, 3 the cost, 5 the count limit (-1 for
				// none), and 10 the reward string passed to CostCheck.
				int selectItemNum = App.itemNum[App.selectPopupItemID];
				string[] item = App.item[App.selectPopupItemID];
				int charaMax = 0;
				int attributeCode = 0;
				int.TryParse(item[5], out charaMax);
				int.TryParse (item[1], out attributeCode);
				
				if (charaMax == -1) {
					charaMax = int.MaxValue;
				}
				if (selectItemNum >= 0 && selectItemNum < charaMax) {
					
					boostCost = 0;
					int.TryParse (item[3], out boostCost);
					
					
					
					
					// Codes 1 and 2 pay from production and finish at once. Codes 3 and 4 pay in
					// chips through the server callback. Any other code does nothing, not even
					// NotBuyAnim.
					if (attributeCode == 1 || attributeCode == 2) {
						if (CostCheck (item, boostCost, 10)) {

							// A boost still running after the reward clears isUpdatedCharaSpeed.
							if (App.boostTimer > 0) {
								App.isUpdatedCharaSpeed = false;
							}

							Debug.Log("生産数消費系商品購入後ポップアップ閉じる");
							PermitDestroy(App.nowPopupObj);

						} else {
							Debug.Log ("NotBuyAnim Start:" + App.nowPopupObj.name);
							App.nowPopupObj.SendMessage ("NotBuyAnim");
						}
					
					}else if (attributeCode == 3 || attributeCode == 4) {

					
						CostCheck (item, boostCost, 10, (res) => {
							if(res) {

								if (App.boostTimer > 0) {
									App.isUpdatedCharaSpeed = false;
								}
								
								Debug.Log("仮想通貨消費系商品購入後ポップアップ閉じる");
								PermitDestroy(App.nowPopupObj);
								
							}else {
								App.nowPopupObj.SendMessage("NotBuyAnim");
							}
							
						});

					}
					
				} else {
					Debug.Log ("制限にひっかかりました:" + selectItemNum);
					App.nowPopupObj.SendMessage ("NotBuyAnim");
				}
			}


		} else if (objname == "bt_close") {
			PermitDestroy(App.nowPopupObj);
		
		} else if (objname == "share_01") {
			// The thumbnail is numbered selectPopupItemID + 1, so OnBuyItem(2) sets ID 3 and
			// attaches item_thum_4.png.
			App.isPostBoost = true;
			SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");

		} else if (objname == "share_02") {
			App.isPostBoost = true;
			SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");

		} else if (objname == "share_03") {
			App.isPostBoost = true;
			SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");

		} 
		
	}
	


	
	private void ReviewPopup() {
		
		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がレビューポップアップでない場合は終了する
		if (root.transform.parent.gameObject.name != "ReviewPopup") {
			return;
		}
		
		
		if (objname == "bt_review") {
			
			// The review coroutine runs on this persistent object.
			StartCoroutine(ReviewManager.instance.LateReview());
			
		} else if (objname == "bt_close") {
			PermitDestroy(App.nowPopupObj);
			
		}
		
	}


	private void ShareBoostPopup() {
		
		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がシェアブーストポップアップでない場合は終了する
		if (root.transform.parent.gameObject.name != "ShareBoostPopup") {
			return;
		}
		
		
		if (objname == "share_01") {
			App.isPostBoost = true;
			SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/share_icon.png");
			
		} else if (objname == "share_02") {
			App.isPostBoost = true;
			SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/share_icon.png");
			
		} else if (objname == "share_03") {
			App.isPostBoost = true;
			SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/share_icon.png");
			
		} else if (objname == "bt_close") {
			PermitDestroy(App.nowPopupObj);
		}
		
	}
	
	private void SharePopup() {
		
		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がシェアポップアップでない場合は終了する
		if (root.transform.parent.gameObject.name != "SharePopup") {
			return;
		}
		
		// 現在投稿中::******************
		if (App.isPostBoost) {
			return;
		}
		
		if (objname == "share_01") {
			App.isPostBoost = true;
			SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/Img/src.png");
			
		} else if (objname == "share_02") {
			App.isPostBoost = true;
			SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/Img/src.png");
			
		} else if (objname == "share_03") {
			App.isPostBoost = true;
			SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/Img/src.png");
			
		} else if (objname == "bt_close") {
			PermitDestroy(App.nowPopupObj);
		}
		
	}
	
	
	private void IABPopup() {
		

		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がIABポップアップでない場合は終了する
		if (root.transform.parent.gameObject.name != "IABPopup") {
			return;
		}
		
		
		if (objname == "bt_close") {
			PermitDestroy(App.nowPopupObj);
			
		}


	}
	
	
	
	private void FreePopup() {
		
		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がFreePopupでない場合は終了する
		if (root.transform.parent.gameObject.name != "FreePopup") {
			return;
		}
		
		
		if (objname == "free_1") {
			AD_NoahManager.instance.OpenWall();
			
		} else if (objname == "free_2") {
			// free_2 and free_3 call the same offers method.
			TapjoyLib.instance.GetShowOffers();
			
		} else if (objname == "free_3") {
			TapjoyLib.instance.GetShowOffers();
			
		} else if (objname == "bt_close") {
			// Closing asks for points before the popup is destroyed.
			TapjoyLib.instance.GetTapPoints();
			
			PermitDestroy(App.nowPopupObj);
		}
		
	}
	
	
	
	
	private void NextStagePopup() {
		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がNextStagePopupでない場合は終了する
		if (root.transform.parent.gameObject.name != "NextStagePopup") {
			return;
		}
		
		// シェアしていない場合は投稿する
		if (objname == "share_01") {
			// The popup image is downloaded first. The post and isPostBoost run only if PopupShare
			// reports success.
			StartCoroutine (PopupShare( (res2) => {
				if (!res2) return;
				App.isPostBoost = true;
				SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/popup.png");
			}));
			
		} else if (objname == "share_02") {
			StartCoroutine (PopupShare( (res2) => {
				if (!res2) return;
				App.isPostBoost = true;
				SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/popup.png");	
			}));
			
		} else if (objname == "share_03") {
			StartCoroutine (PopupShare( (res2) => {
				if (!res2) return;
				App.isPostBoost = true;
				SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/popup.png");	
			}));
			
		} else if (objname == "bt_review") {

			
			StartCoroutine(ReviewManager.instance.LateReview());
			
			
		} else if (objname == "bt_next") {
			
			// A positive selectStoryID whose story has not been seen starts the story scene. The
			// stage still advances below either way.
			if(App.selectStoryID > 0) {
				// ストーリー実行
				Debug.Log("ストーリーシーンにとびます");
				if(App.cntLookedStory[App.selectStoryID] <= 0) {
					Debug.Log("まだストーリーをみていない");
					App.isStoryModeAnim = true;
					CameraUtility.instance.SceneTrans("StoryModeScene");
					StoryController.instance.StoryInit(App.selectStoryID);
				} else {
					Debug.Log("ストーリーをみている:" + App.cntLookedStory[App.selectStoryID]);
				}
			}

			
			// ネガティブfeedbackの場合    ;パーセンテージで変更可能
			if (App.isNegativeFeedBack) {

			} else {
				
				
				// Unless isNegativeFeedBack is set, the stage advances and wraps to 1 after
				// App.stagedata.Length, adding a loop. For example, with 10 stages, stage 10
				// becomes 1 and loopcnt goes up by 1. The floor climbs each time and stopFloor
				// follows it.
				App.stage++;
				if (App.stage > App.stagedata.Length) {
					App.loopcnt++;
					App.stage = 1;
				}
				App.floor++;
				App.stopFloor = App.floor;
			}
			
			// キャラクターデータを書き換える
			App.LoadFloorData();
			
			// 各種初期化
			App.isNextStageAnim = false;
			
			
			// セーブする
			UserDataManager.instance.Sav();
			// Saved before the popup is destroyed.
			PermitDestroy(App.nowPopupObj);

			
		}
		
	}

	private void GameOverPopup() {
		if (root.transform.parent == null) {
			return;
		}
		
		// 宛先がGameOverPopupでない場合は終了する
		if (root.transform.parent.gameObject.name != "GameOverPopup") {
			return;
		}
		
		// シェアしていない場合は投稿する
		if (objname == "share_01") {
			StartCoroutine (PopupShare( (res2) => {
				if (!res2) return;
				App.isPostBoost = true;
				SNSManager.instance.PostToFacebook (App.Rep (Server.GetBind ("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/popup.png");
			}));
			
		} else if (objname == "share_02") {
			StartCoroutine (PopupShare( (res2) => {
				if (!res2) return;
				App.isPostBoost = true;
				SNSManager.instance.PostToTwitter (App.Rep (Server.GetBind ("share_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/popup.png");
			}));
			
		} else if (objname == "share_03") {
			StartCoroutine (PopupShare( (res2) => {
				if (!res2) return;
				App.isPostBoost = true;
				SNSManager.instance.PostToLINE (App.Rep (Server.GetBind ("share_line_text_" + User.languageFile)), Server.GetBind ("share_url"), Application.persistentDataPath + "/popup.png");
			}));
		} else if (objname == "bt_review") {

			
			StartCoroutine(ReviewManager.instance.LateReview());
			
		} else if (objname == "bt_next") {
			// ネガティブfeedbackの場合    ;パーセンテージで変更可能
			
			long debugWarpAtFloor = 0;
			// When the floor equals debug_warp_at_floor, the floor jumps to debug_warp_goto_floor
			// and stage and loop are rebuilt from it. For example, with 10 stage rows and goto 23:
			// stage = 22 % 10 + 1 = 3 and loopcnt = 22 / 10 = 2. debug_warp_getE is parsed into
			// App.prod.
			Debug.Log("debug_warp_at_floor:" + Server.GetBind("debug_warp_at_floor"));
			if (long.TryParse(Server.GetBind("debug_warp_at_floor"), out debugWarpAtFloor)
			    && App.floor == debugWarpAtFloor) {
				
				Debug.Log("** DebugPoint ** floor:" + App.floor);
				// デバッグポイント
				
				long.TryParse(Server.GetBind("debug_warp_goto_floor"), out App.floor);
				
				App.stage = (int)((App.floor - 1) % App.stagedata.GetLength(0) + 1);
				App.loopcnt = (int)((App.floor - 1) / App.stagedata.GetLength(0));
				double.TryParse(Server.GetBind("debug_warp_getE"), out App.prod);
				Debug.Log("** /DebugPoint **");
			}
			
			
			// Floor 1 stage 1 never goes back. Otherwise the stage's S_MODE column decides.
			// back_floor lowers floor and stage by one, turns stage 0 into the last stage with
			// loopcnt reduced, and sets isNegativeFeedBack so that NextStagePopup's next bt_next
			// does not advance.
			if (App.floor == 1 && App.stage == 1) {
				
			} else {
				string challengeMode = "back_floor";
				
				challengeMode = App.stagedata[(App.stage - 1)][ConstValue.S_MODE];
				
				if (challengeMode == "back_floor") {
					App.isNegativeFeedBack = true;
					App.floor--;
					App.stage--;
					if (App.stage <= 0) {
						App.loopcnt--;
						App.stage = App.stagedata.Length;
					}
					
				} else if (challengeMode == "some_floor") {
					
				}
			}
			
			// データをセットする
			App.LoadFloorData();
			
			// 各種初期化
			App.isGameOverAnim = false;
			App.isRetryStageAnim = false;
			
			PermitDestroy(App.nowPopupObj);
			// セーブする
			UserDataManager.instance.Sav();
			
		} else if (objname == "bt_continue") {
			// On a paid continue the stage is retried in place: flags cleared, player HP reset
			// from charaSpeed[0], popup closed, then saved. On failure a dialog shows
			// continue_cost minus User.chip, so a cost of 10 with 4 chips shows 6.
			ContinueCheck((res) => {
				if (res == true) {
					// ステージをやり直して終了する
					// 各種初期化
					App.isGameOverAnim = false;
					App.isRetryStageAnim = false;							
					App.isNegativeFeedBack = false;

					App.playerHP = App.charaSpeed [0];

					PermitDestroy(App.nowPopupObj);

					
					// セーブする
					UserDataManager.instance.Sav();
				}else{
					int continueCost = 0;
						int.TryParse(App.GetLang("continue_cost"), out continueCost);
						
						DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
						
						DialogManager.instance.ShowSubmitDialog(string.Format (App.GetLang ("continue_shortage_chip_mes"), (continueCost - User.chip)), (res2) => {
						});
					}

			});



		}
		
	}


	/// <summary>
	/// The cost comes from lang key continue_cost, and a missing or non-numeric value leaves it 0.
	/// The callback gets ChipAPI's result, or false at once when chips are short.
	/// </summary>
	private void ContinueCheck(Action<bool> callback) {
		int continueCost = 0;
		int.TryParse(App.GetLang("continue_cost"), out continueCost);
		if (User.chip >= continueCost) {
			
			ServerManager.instance.ChipAPI("buy", -continueCost, (res) => {
				if(res) {
					callback(true);
				} else {
					callback(false);
				}
				
			});
			

		}else {
			Debug.Log("購入できませんでした.");
			callback(false);
		}
		
	}
	


	






	/// <summary>
	/// Compares production rounded up with cost rounded down. With prod 99.2 and cost 99.9 that is
	/// 100 &gt;= 99, which passes. It then calls App.SubProd with the negated cost and applies
	/// item[getIndex] as a reward string.
	/// </summary>
	private bool CostCheck(string[] item , double cost, int getIndex) {

		if (Math.Ceiling(App.prod) >= Math.Floor(cost)) {
			App.SubProd(-cost);
			
			GetResultItem (item[getIndex]);
			
			return true;

		}else {
			Debug.Log("購入できませんでした." + App.prod + "/" + cost);
			return false;
		}
		
	}
	

	/// <summary>
	/// Lowers User.chip before calling ChipAPI. The reward item[getIndex] is applied and true
	/// returned only when the server reports success.
	/// </summary>
	private void CostCheck(string[] item , int cost, int getIndex, Action<bool> callback) {
		if (User.chip >= cost) {
			User.chip -= cost;


			ServerManager.instance.ChipAPI("buy", -cost, (res) => {
				if(res) {
					foreach(string key in item) {
						Debug.Log (key);
					}
					GetResultItem (item[getIndex]);
					
					callback(true);
				} else {
					callback(false);
				}
				
			});


		}else {
			Debug.Log("購入できませんでした." + User.chip + "/" + cost);
			callback(false);
		}

	}
	
	

	
	
	/// <summary>
	/// Reads a reward string whose entries are separated by '|'. An entry with exactly one '=' sets
	/// a value, and failing that, one with exactly one '+' adds. For example,
	/// "prodBoostSpeed=2|charaNum_3+1" sets boost speed 2 with boostTimer 60 and adds 1 to
	/// charaNum[3].
	/// </summary>
	private void GetResultItem (string result) {
		// アイテムの結果を読む
		string[] r_item = result.Split("|"[0]);
		
		for (int i = 0; i < r_item.Length; i++) {
			
						string getItemKey = string.Empty;
						int getItemId = 0;
						double getItemValue = 0;
						string[] r_kv;
						string[] r_id;
						
						// アイテム結果を読む "キー=値"
						r_kv = r_item [i].Split ("="[0]);

						if (r_kv.Length == 2) {
								// _idが付いているキーの場合
								r_id = r_kv [0].Split ("_"[0]);
								// A key with exactly one underscore splits into name and numeric
								// ID. Any other key is used whole with ID 0, so spAttackID and
								// boostTimer match whole.
								if (r_id.Length == 2) {
										getItemKey = r_id [0];
										int.TryParse (r_id [1], out getItemId);
								} else {
					
										getItemKey = r_kv [0];
								}
								double.TryParse (r_kv [1], out getItemValue);
					
								switch (getItemKey) {
								// Values 2 to 5 rewrite itemNum[0..4]: entries below the value
								// become 1, the value's own entry 0, the next COST_NONE and the
								// one after COST_NONE - 1, as far as index 4. Value 3 gives
								// 1,1,1,0,COST_NONE. Other values leave itemNum alone.
								case "spAttackID":
										App.spAttackID = (int)getItemValue;
										
										App.spAttackTimer = 0;
										App.spAttackMax = 600;
										int spIndex = (int)getItemValue;
										
										Debug.Log("SP Attack ID:" + spIndex);
										if (spIndex == 2) {
											App.itemNum[0] = 1;
											App.itemNum[1] = 1;
											App.itemNum[2] = 0;
											App.itemNum[3] = ConstValue.COST_NONE;
											App.itemNum[4] = ConstValue.COST_NONE - 1;
										} else if (spIndex == 3) {
											App.itemNum[0] = 1;
											App.itemNum[1] = 1;
											App.itemNum[2] = 1;
											App.itemNum[3] = 0;
											App.itemNum[4] = ConstValue.COST_NONE;
										} else if (spIndex == 4) {
											App.itemNum[0] = 1;
											App.itemNum[1] = 1;
											App.itemNum[2] = 1;
											App.itemNum[3] = 1;
											App.itemNum[4] = 0;
										} else if (spIndex == 5) {
											App.itemNum[0] = 1;
											App.itemNum[1] = 1;
											App.itemNum[2] = 1;
											App.itemNum[3] = 1;
											App.itemNum[4] = 1;
										}
					
										break;
								case "spAttackTimer":
										App.spAttackTimer = 0;
										break;
								case "prodBoostSpeed":
										App.prodBoostSpeed = getItemValue;
										
										App.boostTimer = 60f;
										App.isUpdatedCharaSpeed = false;
										break;
								case "boostTimer":
										App.boostTimer = (float)getItemValue;
										
										App.isUpdatedCharaSpeed = false;
										break;
					
								}
						} else {
								r_kv = r_item [i].Split ("+"[0]);
								if (r_kv.Length == 2) {
										r_id = r_kv [0].Split ("_"[0]);
										if (r_id.Length == 2) {
											getItemKey = r_id [0];
											int.TryParse (r_id [1], out getItemId);
										}else {
											getItemKey = r_kv [0];
										}

										double.TryParse(r_kv[1], out getItemValue);
										
										
										// Adds to charaNum[id] and recomputes its speed the same
										// way the CharaPopup buy does, reusing getItemValue for
										// column 2. Keys other than charaNum are ignored.
										switch (getItemKey) {
										case "charaNum":

											App.charaNum[getItemId] += (int)getItemValue;
											// 買ったレベルをすぐ強さに反映する(ポップアップの購入と同じ計算)
											double.TryParse (App.chara[getItemId][2], out getItemValue);
											App.charaSpeed[getItemId] = Calc.GetCharaDamage (getItemId, App.charaNum[getItemId], getItemValue);
											App.isUpdatedCharaSpeed = false;
											break;
										}
								}
						}
						
				}

	}
	


	/// <summary>
	/// Runs on every HomeScene release. It returns during the four animations and unless root is
	/// named Footer, so the ad check at the end only runs for Footer children.
	/// </summary>
	private void Footer() {
		if (App.isNextStageAnim || App.isGameOverAnim || App.isRetryStageAnim || App.isStoryModeAnim) {
			return;
		}

		if (root.name != "Footer") {
			return;
		}
		
		
		if (objname == "bt_home") {

			// In the first tutorial, bt_home only works at progress 9, which it reports to the
			// tutorial controller.
			if (!App.isTutorial [(int)TUTORIAL_GROUP.FIRST]) {
				// チュートリアル中で、ボタンタッチの進行値に達していない場合はreturn.
				if (TutorialController.progress != 9) {
					return;
				}
				GameObject.Find("TutorialController").SendMessage("OnReceive", "Check_9");
			}



			adCounterOnFooterButton++;

			// Each window-opening press forces a garbage collection and unloads unused assets
			// before the window is created.
			GC.Collect ();
			Resources.UnloadUnusedAssets ();

			GameObject CharaShop = Util.CreateWindow ("Prefab/Canvas/CharaShopCanvas", "CharaShopCanvas", GameObject.Find("HomeScene").transform);
			CharaShop.transform.position = new Vector3 (320, -480, -3);


		}

		if (objname == "bt_shop") {

			// During the first tutorial, shop, history and share return before the ad counter
			// moves.
			if (!App.isTutorial [(int)TUTORIAL_GROUP.FIRST]) {
				// チュートリアル中は、Shopでない
				return;
			}
			GC.Collect ();
			Resources.UnloadUnusedAssets ();

			adCounterOnFooterButton++;

			// admode_wall set to "1" together with ReviewManager's check loads the ON variant and
			// sets naviID 2 while the shop tutorial is unfinished. Otherwise the OFF variant is
			// loaded.
			if (Server.GetBind("admode_wall") == "1"
			    && ReviewManager.instance.InvisibleWallButton()) {
				
				GameObject ShopCanvas = Util.CreateWindow ("Prefab/Canvas/ShopCanvas_ON", "ShopCanvas", GameObject.Find("HomeScene").transform);
				ShopCanvas.transform.position = new Vector3 (320, -480, -3);

				if (!App.isTutorial [(int)TUTORIAL_GROUP.SHOP]) {
					App.naviID = 2;
				}
			
			} else {
				GameObject ShopCanvas = Util.CreateWindow ("Prefab/Canvas/ShopCanvas_OFF", "ShopCanvas", GameObject.Find("HomeScene").transform);
				ShopCanvas.transform.position = new Vector3 (320, -480, -3);
			}

		}
		
		if (objname == "bt_history") {

			if (!App.isTutorial [(int)TUTORIAL_GROUP.FIRST]) {
				// チュートリアル中は、Historyでない
				return;
			}

			GC.Collect ();
			Resources.UnloadUnusedAssets ();

			adCounterOnFooterButton++;
			
			GameObject History = Util.CreateWindow ("Prefab/Canvas/HistoryCanvas", "HistoryCanvas", GameObject.Find ("HomeScene").transform);
			History.transform.position = new Vector3 (320, -480, -3);


			if (!App.isTutorial [(int)TUTORIAL_GROUP.HISTORY]) {
				App.naviID = 3;
			}

		}
		
		if (objname == "bt_share") {

			if (!App.isTutorial [(int)TUTORIAL_GROUP.FIRST]) {
				// チュートリアル中は、Shareでない
				return;
			}


			GC.Collect ();
			Resources.UnloadUnusedAssets ();

			adCounterOnFooterButton++;

			// Until the share tutorial is done, this only sets naviID 4. Afterwards it captures a
			// screenshot.
			if (!App.isTutorial [(int)TUTORIAL_GROUP.SHARE]) {
				App.naviID = 4;
			}else {
				CaptureScreenShotManager.instance.CaptureScreenShot ();
			}

		}



		// The threshold comes from trans_interstitial_cnt, or 5 when it is missing or not a
		// number. With 5, the fifth counted press shows the ad and resets the counter. A value of
		// 0 or below shows it on every Footer release.
		int cntMax;
		if (!int.TryParse (Server.GetBind ("trans_interstitial_cnt"), out cntMax)) {
			cntMax = 5;
		}
		if (adCounterOnFooterButton >= cntMax) {

			
					AdManager.ins.ShowInterstitial ("trans_inter", null);
		
			adCounterOnFooterButton = 0;

			
		}

	}

	/// <summary>
	/// Downloads APP_ROOT/screenshot/popup/ plus App.sharePath plus .png and writes it to
	/// persistentDataPath/popup.png, which the share posts attach. On any error it calls back false
	/// without writing. The using block disposes the WWW on both paths.
	/// </summary>
	IEnumerator PopupShare(Action<bool> callback) {
		using (WWW www = new WWW(string.Format(Server.APP_ROOT + "/screenshot/popup/" + App.sharePath + ".png"))) {
			yield return www;
			
			if (www.error != null) {
				// エラー
				Debug.Log(www.error);
				callback(false);
				yield break;
			}
			
			File.WriteAllBytes(Application.persistentDataPath + "/popup.png", www.bytes);
			
			callback(true);
		}

	}
	
}
