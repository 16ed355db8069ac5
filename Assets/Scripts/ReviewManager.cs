/*
 * Decides when to ask the player for a review or a feedback mail, and when to unlock a wall-hiding
 * option, using rules read from the server binds. Init waits for the server manager, then copies
 * thresholds and six trigger groups into fields. Game code reports events through the CheckPoint
 * methods, and Update watches the coin count. Each condition that is met calls Unlock with its
 * group key, whose '|'-separated action list may open the review dialog chain or store an unlock
 * flag. Counters and flags live in PlayerPrefs, so they carry across sessions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelriNex;

public class ReviewManager : MonoBehaviour {
	
	public static ReviewManager instance = null;
	void Start(){
		if (ReviewManager.instance != null){
			Destroy(gameObject);
			return;
		}
		ReviewManager.instance = this;
		DontDestroyOnLoad (this.gameObject);
		this.gameObject.name = "ReviewManager";

		StartCoroutine (Init ());
	}


	[SerializeField] private int is_review_or_mailto;
	[SerializeField] private long nowTime;
	[SerializeField] private long dt;
	[SerializeField] private int limitStartUpCnt;		//ReveiwやMailを催促するまでに起動する回数

	[SerializeField] private string review_or_mailto_stage;	//ステージ何クリアしたら
	[SerializeField] private string review_or_mailto_chara;	//キャラ何買ったら
	[SerializeField] private int limit_lead_review_or_mail_cnt;	//Review又はMailを催促する上限回数
	[SerializeField] private int is_lead_review_or_mail_start;	//起動する回数によって催促するかどうか
	[SerializeField] private int is_cnt_app_start;	//起動する回数を数えるかどうか
	[SerializeField] private int is_cnt_app_pause;	//停止する回数を数えるかどうか
	[SerializeField] private int review_or_mailto_share_cnt;	//Share何回したら
	[SerializeField] private int virtual_coin_greater_or_equal;	//バーチャルコイン何枚以上になったら
	[SerializeField] private int virtual_coin_less_or_equal;	//バーチャルコイン何枚以下になったら

	private ServerManager SM;
	[SerializeField] private bool isInit = false;
	
	[SerializeField] private bool isHeavyUser;
	
	// かたまりを使うリスト
	private string[] useKeyList = { 
		"use_interval", 
		"use_stage", 
		"use_chara_buy", 
		"use_share", 
		"use_virtual_coin_greater_or_equal", 
		"use_virtual_coin_less_or_equal" 
	} ;
	
	//かたまりを文字列で書いたもの
	private Dictionary<string, string> useDics = new Dictionary<string, string>();


	private IEnumerator Init(){
		SM = ServerManager.Instance;
		// Polls each frame. Any CheckPoint method called before this completes logs an error but
		// still runs on the default field values.
		while (!SM.isServerInited){
			yield return null;
		}

		// int.TryParse leaves 0 for missing or malformed binds, so a missing flag reads as off and
		// a missing threshold reads as 0.
		int.TryParse(  Server.GetBind("is_review_or_mailto"), 				out is_review_or_mailto);
		int.TryParse(  Server.GetBind("limitStartUpCnt"), 					out limitStartUpCnt);
		review_or_mailto_stage = 											Server.GetBind("review_or_mailto_stage") ;
		review_or_mailto_chara = 											Server.GetBind("review_or_mailto_chara");
		int.TryParse(  Server.GetBind("limit_lead_review_or_mail_cnt"),		out limit_lead_review_or_mail_cnt);
		int.TryParse(  Server.GetBind("is_lead_review_or_mail_start"),		out is_lead_review_or_mail_start);
		int.TryParse(  Server.GetBind("is_cnt_app_start"),					out is_cnt_app_start);
		int.TryParse(  Server.GetBind("is_cnt_app_pause"),					out is_cnt_app_pause);
		int.TryParse(  Server.GetBind("review_or_mailto_share_cnt"),		out review_or_mailto_share_cnt);
		int.TryParse(  Server.GetBind("virtual_coin_greater_or_equal"),		out virtual_coin_greater_or_equal);
		int.TryParse(  Server.GetBind("virtual_coin_less_or_equal"),		out virtual_coin_less_or_equal);

		long.TryParse( Server.GetBind("limitLeadTime"), out dt);

		// Each group maps to its raw action list. When the bind is absent the list is an empty
		// string, which matches no action.
		for (int i = 0; i < useKeyList.Length; i++) {
			useDics.Add (useKeyList[i], Server.GetBind(useKeyList[i]));
		}
		
		isInit = true;
	}

	private bool lock_virtual_coin_less_or_equal;
	private bool lock_virtual_coin_greater_or_equal;
	void Update(){
		if( ! isInit ) return;
		//バーチャルコイン 何枚以下
		if(User.chip <= virtual_coin_less_or_equal){
			if(lock_virtual_coin_less_or_equal==false){
				lock_virtual_coin_less_or_equal = true;
				Unlock("use_virtual_coin_less_or_equal");
			}
		} else {
			if(lock_virtual_coin_less_or_equal==true){
				lock_virtual_coin_less_or_equal = false;
				Lock("use_virtual_coin_less_or_equal");
			}
		}
		//バーチャルコイン 何枚以上
		if(User.chip >= virtual_coin_greater_or_equal){
			// When the bind is missing the threshold is 0, so any non-negative chip count unlocks
			// this group on the first frame.
			if(lock_virtual_coin_greater_or_equal==false){
				lock_virtual_coin_greater_or_equal = true;
				Unlock("use_virtual_coin_greater_or_equal");
			}
		} else {
			if(lock_virtual_coin_greater_or_equal==true){
				lock_virtual_coin_greater_or_equal = false;
				Lock("use_virtual_coin_greater_or_equal");
			}
		}
	}


	//起動時、催促する時機が来たか判定
	public void CheckPoint_Start(){
		if( ! isInit ) { Debug.LogError("初期化する前に呼ばれています."); }
		//ゲームを起動するたびにカウントして限界回数だったら催促
		if (is_cnt_app_start == 1){
			// isHeavyUser arrives asynchronously after the time request. Resetting the counter and
			// setting the window end to nowTime + dt starts a fresh count toward the next prompt.
			StartCoroutine( GetStartUpCnt( (res) => {
				isHeavyUser = res;

				if (is_lead_review_or_mail_start == 1){
					if(isHeavyUser){
						Unlock( "use_interval" );

						//次回、催促するまでのアクセス回数制限のリセット
						Debug.Log("Reset nowStartUpCnt");
						PlayerPrefs.SetInt("nowStartUpCnt",0);
						PlayerPrefs.SetString( "limitLeadTime", ""+(nowTime + dt) );
					}
				}
			}));
		}
	}


	//アプリを一時停止した時、ヘビーユーザーか判定
	public void CheckPoint_Pause(){
		if( ! isInit ) { Debug.LogError("初期化する前に呼ばれています."); }
		//一時停止するたびにカウント
		if (is_cnt_app_pause == 1){
			// Counts toward the same nowStartUpCnt as app starts, but only records isHeavyUser and
			// never unlocks anything.
			StartCoroutine( GetStartUpCnt( (res) => {
				isHeavyUser = res;
			} ) );
		}
	}


	public void CheckPoint_Share(){
		if( ! isInit ) { Debug.LogError("初期化する前に呼ばれています."); }
		int shareCnt = 0;
		if (PlayerPrefs.HasKey("shareCnt")){
			shareCnt = PlayerPrefs.GetInt("shareCnt");
		}
		shareCnt++;
		PlayerPrefs.SetInt("shareCnt", shareCnt);
		// Fires on every multiple of the setting: with 3, shares 3, 6 and 9 unlock. A setting of 0
		// disables this and avoids dividing by zero.
		if (review_or_mailto_share_cnt != 0 && shareCnt % review_or_mailto_share_cnt == 0){
			Unlock( "use_share" );
		}
	}
	
	public void CheckPoint_Stage(int stage){
		if( ! isInit ) { Debug.LogError("初期化する前に呼ばれています."); }
		// The bind is a '|'-separated stage list. An entry that fails to parse becomes 0, and a
		// stage listed twice unlocks twice.
		string[] stages = review_or_mailto_stage.Split("|"[0]);
		foreach(string s in stages){
			int stageNo;
			int.TryParse(s, out stageNo);
			if (stageNo == stage){
				Unlock("use_stage");
			}
		}
	}
	
	public void CheckPoint_CharaBuy(int id, int num){
		if( ! isInit ) { Debug.LogError("初期化する前に呼ばれています."); }
		string[] charas = review_or_mailto_chara.Split("|"[0]);
		foreach(string s in charas){
			// Entries are id/count pairs. For example, 12/3|7/1 matches buying count 3 of id 12 or
			// count 1 of id 7. Entries without a slash are skipped.
			if (s.Split("/"[0]).Length < 2) continue;
			int charaID, charaNum;
			int.TryParse(s.Split("/"[0])[0], out charaID);
			int.TryParse(s.Split("/"[0])[1], out charaNum);
			
			if (charaID == id && charaNum == num){
				Unlock("use_chara_buy");
			}
		}
	}

	//壁を隠すことが出来るか？
	public bool InvisibleWallButton(){
		if( ! isInit ) { Debug.LogError("初期化する前に呼ばれています."); }
		// unlock counts the groups whose actions include wall or or_wall, and nowunlock sums their
		// stored flags. An unlocked wall group adds 1, while an or_wall group adds 6, the group
		// count. With two wall groups and one or_wall group the need is 3: unlocking both walls
		// gives 2, which returns false, while the or_wall alone gives 6, which returns true. With
		// no such groups the result is true.
		int nowunlock = 0;
		int unlock = 0;

		for (int i = 0; i < useKeyList.Length; i++) {
			string[] value = useDics[useKeyList[i]].Split("|"[0]);
			for(int j=0; j < value.Length; j++){
				if(value[j] == "wall"){
					unlock++;
					break;
				} else if (value[j] =="or_wall"){
					unlock++;
					break;
				}
			}

			if(PlayerPrefs.HasKey("unlock_" + useKeyList[i])){
				nowunlock += PlayerPrefs.GetInt("unlock_" + useKeyList[i]);
			}
		}
		if (nowunlock >= unlock) {
			return true;
		} else {
			return false;
		}
	}

	//かたまりを使用不可にする
	void Lock(string useKeyName){
		// Only clears the flag; a review action that has already run is not undone.
		string[] value = useDics[useKeyName].Split("|"[0]);
		for(int i=0; i < value.Length; i++){
			if(value[i] == "wall"){
				PlayerPrefs.SetInt("unlock_" + useKeyName, 0);
			}
			if(value[i] =="or_wall"){
				PlayerPrefs.SetInt("unlock_" + useKeyName, 0);
			}
		}
	}
	
	//かたまりを使用可にする
	void Unlock(string useKeyName){
		// Actions run in list order, so review|wall shows the dialog chain and also stores the
		// flag.
		string[] value = useDics[useKeyName].Split("|"[0]);
		for(int i=0; i < value.Length; i++){
			if(value[i] == "review"){
				LeadReviewOrMailto(false);
			}
			if(value[i] =="wall"){
				PlayerPrefs.SetInt("unlock_" + useKeyName, 1);
			}
			if(value[i] =="or_wall"){
				// Storing the group count lets this single group satisfy InvisibleWallButton on
				// its own.
				PlayerPrefs.SetInt("unlock_" + useKeyName, useKeyList.Length);
			}
		}
	}


	private IEnumerator GetStartUpCnt(System.Action<bool> callback){
		// If the server time cannot be fetched, the callback gets false and nothing is counted.
		using(WWW www = new WWW (Server.AMS_TIME)) {
			yield return www;
			if(www.error != null) {
				Debug.Log("時間取得に失敗.");
				callback(false);
				yield break;
			}
			// Writes the shared nowTime field, which CheckPoint_Start later uses for its reset.
			long.TryParse(   www.text, out nowTime);
		}
		
		int nowStartUpCnt = 0;
		if (PlayerPrefs.HasKey("nowStartUpCnt")){
			nowStartUpCnt = PlayerPrefs.GetInt("nowStartUpCnt");
		}
		nowStartUpCnt++;
		PlayerPrefs.SetInt("nowStartUpCnt", nowStartUpCnt);
		
		// This local dt shadows the field but reads the same limitLeadTime bind.
		long dt = 0;
		long.TryParse( Server.GetBind("limitLeadTime"),			out dt);
		// The first counted start opens a window that ends at nowTime + dt.
		if (nowStartUpCnt == 1){
			PlayerPrefs.SetString("limitLeadTime", ""+(nowTime + dt));
		}
		long limitLeadTime = 0;
		if (PlayerPrefs.HasKey("limitLeadTime")){
			long.TryParse( PlayerPrefs.GetString("limitLeadTime"), out limitLeadTime);
		}
		
		// TryParse overwrites the default of 1 with 0 when the bind is missing, so any count
		// qualifies.
		int limitStartUpCnt = 1;
		int.TryParse( Server.GetBind("limitStartUpCnt"), 			out limitStartUpCnt);
		
		// Inside the window, or when dt is 0 so there is no window, the result is count >= limit.
		// Example: with dt 100, a first call at time 1000 sets the end to 1100; with a limit of 5,
		// the fifth call at 1080 returns true. A call at 1150 instead resets the count, moves the
		// window end to 1250 and never invokes the callback.
		if (nowTime <= limitLeadTime || dt == 0){
			if (nowStartUpCnt >= limitStartUpCnt){
				callback(true);
			} else {
				callback(false);
			}
		} else {
			PlayerPrefs.SetInt("nowStartUpCnt",0);
			PlayerPrefs.SetString( "limitLeadTime", ""+(nowTime + dt));
		}
	}



	private void LeadReviewOrMailto(bool islimit = false){
		
		// Once a review is recorded, every later prompt is skipped.
		if (PlayerPrefs.HasKey("is_review") && PlayerPrefs.GetInt("is_review")==1){
			return;
		}
		
		if( is_review_or_mailto != 1){
			return;
		}
		
		// Only Japanese and English map to a suffix; any other language looks up message keys with
		// no suffix.
		string language = string.Empty;
		switch (User.language){
		case "Japanese":
			language = "jp";
			break;
		case "English":
			language = "en";
			break;
		}
		
		DialogManager.instance.SetLabel("YES","NO","Cancel");
		string msg = string.Empty;
		
		//最初のダイアログ
		msg = Server.GetBind("leadReviewMsg1_"+language);
		
		//レビューしてねダイアログを何回表示したかsave
		int lead_review_or_mail_cnt = 0;
		if (PlayerPrefs.HasKey("lead_review_or_mail_cnt")){
			lead_review_or_mail_cnt = PlayerPrefs.GetInt("lead_review_or_mail_cnt");
		}
		Debug.Log("lead_review_or_mail_cnt/limit_lead_review_or_mail_cnt: " + 
		          lead_review_or_mail_cnt +"/"+limit_lead_review_or_mail_cnt
		          );
		// A limit of 0 suppresses the prompt entirely, and islimit true bypasses the limit. The
		// count grows only when the player answers the first dialog, not when it appears.
		if (lead_review_or_mail_cnt >= limit_lead_review_or_mail_cnt && islimit==false){
			return;
		}
		
		// A true first answer leads to the review dialog and a false one to the feedback-mail
		// dialog. Each second dialog acts only on a true answer.
		DialogManager.instance.ShowSelectDialog(msg,(bool res1)=>{
			lead_review_or_mail_cnt++;
			PlayerPrefs.SetInt("lead_review_or_mail_cnt", lead_review_or_mail_cnt);
			
			if( res1){
				//レビューをしてもらう
				msg = Server.GetBind("leadReviewMsg2_"+language);
				DialogManager.instance.ShowSelectDialog(msg,(bool res2)=>{
					if( res2){
						//レビューのページへ
						StartCoroutine(LateReview());
					}
				});
			} else {
				//意見聞かせてね
				msg = Server.GetBind("leadReviewMsg3_"+language);
				DialogManager.instance.ShowSelectDialog(msg,(bool res3)=>{
					if( res3){
						//メール
						Application.OpenURL("mailto:support@studio.example");
					}
				});
			}
		});
	}
	
	public IEnumerator LateReview(){
		AdManager.ins.DeactiveInterstitial(1);
		Application.OpenURL( Server.GetBind("review_url") );
		yield return new WaitForSeconds(1);
		// is_review is written before the chip request and the request's result is ignored, so the
		// reward is requested only on the first visit recorded in PlayerPrefs.
		if (PlayerPrefs.HasKey("is_review")){
			
		} else {
			PlayerPrefs.SetInt("is_review", 1);
			int chip = 0;
			int.TryParse( Server.GetBind("reviewPoint"), out chip);
			
			ServerManager.instance.ChipAPI("review", chip, (res)=>{});
		}
	}
}
