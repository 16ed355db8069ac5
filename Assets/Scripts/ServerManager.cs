/*
 * Keeps one persistent ServerManager object. On its first Awake it derives a device password from
 * the device identifier, then runs Init. Init saves a shared icon, fetches bind data, loads the
 * language, constant, item, character, stage and popup tables into VelriNex.App, and then queues a
 * "login" chip request. ChipAPI queues chip requests, and Update sends them one at a time through
 * _ChipAPI, holding isChipLock until each reply is handled; each reply's time value then signs the
 * next request. Download starts a single file transfer that Update polls and writes under
 * persistentDataPath.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;






public class ServerManager : MonoBehaviour
{
	/// <summary>
	/// One pending chip request. The action name and chip change are posted as "ac" and "dc". The
	/// callback gets true after a four-field reply, and false on a network error or any other reply
	/// shape.
	/// </summary>
	public struct ChipQueue
	{
		public Action<bool> m_callback;
		public string m_actionType;
		public int m_deltaChip;
	}

	/// <summary>
	/// EncryptRJ256 UTF-8 encodes both strings and uses the bytes directly as the Rijndael key and
	/// IV, so each must give 32 bytes to match the 256-bit key and block size.
	/// </summary>
	public static string sKey = "REPLACE_WITH_32_CHAR_KEY_0000000";
	public static string sIV = "REPLACE_WITH_32_CHAR_IV_00000000";

	public static ServerManager instance;

	private string uid = string.Empty; //システム的な識別子
	/// <summary>
	/// Set in Awake to the Base64 ciphertext of uid; it is posted with every chip request and is
	/// also part of the signed key.
	/// </summary>
	private string pass = string.Empty; //チップシステムへログインするときのパスワード
	private string device = string.Empty; //スペック情報

	public bool isServerInited = false; //チップシステムが正常に通信できているかのフラグ

	/// <summary>
	/// Starts empty. _ChipAPI replaces it with the fourth field of each valid reply, and GetNowTime
	/// and GetNowTimeFormat clear it before storing their own response; the next chip request signs
	/// whatever it holds.
	/// </summary>
	public string time = string.Empty;  //時間を元にキーを作成する。
	/// <summary>
	/// Filled by ChipAPI and drained by Update one entry at a time, so requests reach the server in
	/// the order they were made.
	/// </summary>
	private Queue<ChipQueue> chipQueue = new Queue<ChipQueue>();

	/// <summary>
	/// The single transfer started by Download and polled by Update; the coroutines declare their
	/// own local WWW objects with the same name, which hide this field.
	/// </summary>
	WWW www;
	public int status;	//0:none 1:ダウンロード中 2:ダウンロード完了

	string filename;
	string dataType;
	public float progress;
	/// <summary>
	/// Split index of the current zip part; Update unzips only when it is 0, that is, for an
	/// archive that was not split.
	/// </summary>
	public int splitcnt;

	/// <summary>
	/// Reset to 0 by Download and advanced by Update on each frame while a transfer runs.
	/// </summary>
	public float waitTimer;
	public float waitTime;

	private float timeServerError = 1.0f; //チップシステムがエラーだったときにラグをかませる設定
	/// <summary>
	/// Countdown used by ServerErrorDialog; it starts at 0 and is set to timeServerError only when
	/// a shown error dialog is closed.
	/// </summary>
	float timerServerError;
	/// <summary>
	/// Counts countdowns that reached zero; from the third one on, the quit dialog is offered.
	/// </summary>
	int serverErrorCnt = 0;

	/// <summary>
	/// Stops a second error dialog from opening while one is on screen; the dialog callbacks clear
	/// it.
	/// </summary>
	bool isShowErrorDialog = false;

	public static ServerManager Instance
	{
		get
		{
			return instance;
		}
	}

	//-----------------------------------------------------------------------
	// Name     : Awake
	// Content  : Awakeメソッド
	//-----------------------------------------------------------------------
	void Awake ()
	{

		// A second copy destroys itself, so only the first object survives scene loads and keeps
		// the queue and download state.
		if (instance != null) {

			Destroy(gameObject);
			return;
		
		} else {
			
			instance = this;
			DontDestroyOnLoad(gameObject);
			gameObject.name = "ServerManager";
			
			VelriNex.App.Init();

			status = 0;
			progress = 0.0f;


			//シリアルキーの取得
			uid =  SystemInfo.deviceUniqueIdentifier;
			// The same device always yields the same pass, because the key, the IV and zero
			// padding are all fixed.
			pass = ServerManager.EncryptRJ256(ServerManager.sKey, ServerManager.sIV, uid);
			device = SystemInfo.operatingSystem;
		
		
			//外部のこんな場所に作ります。
			Directory.CreateDirectory(Application.persistentDataPath + "/Img");
			// The zip folder must exist before Update writes archives into it.
			Directory.CreateDirectory(Application.persistentDataPath + "/zip");
		
			//ローカルに合ったCSVに置き換えます。
			StartCoroutine(Init());
		}
	}
	
	//-----------------------------------------------------------------------
	// Name     : Init
	// Content  : ローカルに合ったCSVに置き換えます
	//-----------------------------------------------------------------------
	private IEnumerator Init()
	{
		// This form is posted only to the bind request below; the icon request is a plain GET.
		WWWForm form = new WWWForm();
		form.AddField("filename", VelriNex.App.confFileName);
		form.AddField("platform", "Android");
		// A failed icon download is only logged, so startup continues without the local copy.
		using (WWW www = new WWW(VelriNex.Server.APP_ROOT + "/Img/share_icon.png"))
		{
			yield return www;
			if (www.error != null)
			{
				Debug.Log(VelriNex.Server.APP_ROOT + "/Img/share_icon.png");
				Debug.Log(www.error);
			}
			else
			{
				File.WriteAllBytes(Application.persistentDataPath + "/share_icon.png", www.bytes);
			}
		}

		//bind情報の取得
		using (WWW www = new WWW(VelriNex.Server.AMS_DOWNLOAD, form))
		{
			yield return www;

			// Bind data is set before the tables and the login request; _ChipAPI reads its reward
			// message text through GetBind.
			VelriNex.Server.SetBind(www.text);
		}

		// Waits until every table has been requested and parsed before the login request is
		// queued.
		yield return StartCoroutine(LoadCSV());
		
		// The callback sets the init flags whether res is true or false. Because the request goes
		// through the queue, this happens only after Update has sent it and a reply or error has
		// come back. If the reply reports added chips, it happens only after the reward dialog is
		// closed.
		instance.ChipAPI("login", 0, (bool res) => {
			VelriNex.App.isInit = true;
			isServerInited = true;
		});
		
	}

	//-----------------------------------------------------------------------
	// Name     : LoadCSV
	// Content  : CSVを開いて置き換える
	//-----------------------------------------------------------------------
	private IEnumerator LoadCSV()
	{
		//フォルダがなかったら作る
		if ( !Directory.Exists(Application.persistentDataPath + "/" + VelriNex.User.languageDir) )
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/" + VelriNex.User.languageDir);
		} 


		//言語テーブルの読み込み
		string csvText = System.String.Empty;
		// The language file sits in a folder named after languageDir and shares that name; for
		// example, a languageDir of en gives APP_ROOT/en/en.txt.
		using (WWW www = new WWW(VelriNex.Server.APP_ROOT
			+ "/" + VelriNex.User.languageDir
			+ "/" + VelriNex.User.languageDir
			+ ".txt") )
		{
			yield return www;

			// エラー判定
			if(www.error != null) 
			{
				// On failure nothing is parsed, so language entries from an earlier load stay as
				// they were.
				Debug.Log(VelriNex.User.languageDir + "読み込み失敗");
			}
			else
			{
				csvText = www.text;
				LoadLanguageCSV(csvText);			
			}
		}

		//ゲーム用定数テーブルの読み込み
		string filename = "in_game_const.txt";
		using (WWW www = new WWW(VelriNex.Server.APP_ROOT + "/" + filename) )
		{
			yield return www;
			
			// エラー判定
			if(www.error != null) 
			{
				Debug.Log("in_game_const読み込み失敗");
				// The empty string still reaches the parser, which leaves App.num as a new, empty
				// dictionary.
				csvText = System.String.Empty;
			}
			else
			{
				csvText = www.text;
			}
			LoadInGameConstCSV(csvText);
		}

		//アイテムテーブルの読み込み
		using (WWW www = new WWW(VelriNex.Server.APP_ROOT
			+ "/" + VelriNex.User.languageDir
			+ "/tableItem.txt") )
		{
			yield return www;
			
			// エラー判定
			if(www.error != null) 
			{
				Debug.Log("tableItem読み込み失敗");
				// For an empty string LoadItemCSV returns before replacing App.item, so an earlier
				// item table is kept; the character and stage tables behave the same way.
				csvText = System.String.Empty;
			}
			else
			{
				csvText = www.text;
			}
			LoadItemCSV(csvText);
		}
		
		//キャラクターテーブルの読み込み
		using (WWW www = new WWW(VelriNex.Server.APP_ROOT
			+ "/" + VelriNex.User.languageDir
			+ "/tableProd.txt") )
		{
			yield return www;
			
			// エラー判定
			if(www.error != null) 
			{
				Debug.Log("tableProd読み込み失敗");
				csvText = System.String.Empty;
			}
			else
			{
				csvText = www.text;
			}
			LoadProdCSV(csvText);
		}
		
		//ステージテーブルの読み込み
		using (WWW www = new WWW(VelriNex.Server.APP_ROOT
			+ "/" + VelriNex.User.languageDir
			+ "/tableFloor.txt") )
		{
			yield return www;
			
			// エラー判定
			if(www.error != null) 
			{
				Debug.Log("tableFloor読み込み失敗");
				csvText = System.String.Empty;
			}
			else
			{
				csvText = www.text;
			}
			LoadFloorCSV(csvText);
		}
		
		//ポップアップテーブルの読み込み
		using (WWW www = new WWW(VelriNex.Server.APP_ROOT
			+ "/" + VelriNex.User.languageDir
			+ "/tableSimplePopup.txt") )
		{
			yield return www;
			
			// エラー判定
			if(www.error != null) 
			{
				Debug.Log("tableSimplePopup読み込み失敗");
				// LoadSimplePopupCSV replaces its dictionary first, so a failed load leaves the
				// popup table empty.
				csvText = System.String.Empty;
			}
			else
			{
				csvText = www.text;
			}
			LoadSimplePopupCSV(csvText);
		}
		
	}
	
	//-----------------------------------------------------------------------
	// Name     : LoadInGameConstCSV
	// Content  : CSVを開いて置き換える
	//-----------------------------------------------------------------------
	private void LoadInGameConstCSV(string csv)
	{
		// The dictionary is replaced before the length check, so an empty or one-line file leaves
		// it empty.
		VelriNex.App.num = new Dictionary<string, float> ();
		
		// Carriage returns are removed first so Windows line endings don't stay in the last field;
		// a trailing newline yields a final empty line, which the column check skips.
		string   [] arr    = csv.Replace("\r",string.Empty).Split(new string[] {"\n"},StringSplitOptions.None);
		if (arr.Length < 2) 
		{
			return;
		}
		
		// Starts at the first line, so a header with two fields is stored too. A value that does
		// not parse is stored as 0; for example, "speed,abc" stores speed = 0.
		for (int i = 0; i < arr.Length; i++)
		{	
			string [] astr = arr[i].Split(new string[] {","},StringSplitOptions.None);
			if(astr.Length < 2)
			{
				continue;
			}
			// The first line for a key wins, and later duplicates are skipped.
			if(VelriNex.App.num.ContainsKey(astr[0]))
			{
				continue;
			}
			
			float value = 0f;
			// Invariant culture makes "1.5" parse as 1.5 even on devices whose locale uses a
			// decimal comma.
			float.TryParse(astr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			VelriNex.App.num.Add(astr[0], value);
		}
	}
	
	//-----------------------------------------------------------------------
	// Name     : LoadLanguageCSV
	// Content  : CSVを開いて置き換える
	//-----------------------------------------------------------------------
	private void LoadLanguageCSV(string csv)
	{
		string   [] arr    = csv.Replace("\r",string.Empty).Split(new string[] {"\n"},StringSplitOptions.None);
		for (int i = 0; i < arr.Length; i++)
		{	
			string   [] astr   = arr[i].Split(new string[] {","},StringSplitOptions.None);	
			// Lines with an empty first field, including the blank line after a trailing newline,
			// are skipped; every other line must have a second field.
			string id = astr[0];
			
			if(id == string.Empty)
			{
				continue;
			}
			
			// Only the second column is used, and any text after a further comma is dropped. Both
			// the %newline% token and a backslash become a line break, so "a\b" becomes two lines.
			VelriNex.App.UpdateLang(id, astr[1].Replace("%newline%", Environment.NewLine).Replace("\\", Environment.NewLine));
		}
	}
	
	//-----------------------------------------------------------------------
	// Name     : LoadItemCSV
	// Content  : CSVを開いて置き換える
	//-----------------------------------------------------------------------
	private void LoadItemCSV(string csv)
	{
		string   [] arr    = csv.Replace("\r",string.Empty).Split(new string[] {"\n"},StringSplitOptions.None);
		if (arr.Length < 2) 
		{
			return;
		}
		
		// The first line is taken as a header and the last line is skipped whatever it holds, so
		// the table has two fewer rows than lines. For example, a header, three rows and a
		// trailing newline split into five lines and give three entries.
		VelriNex.App.item = new string   [arr.Length-2][];
		
		for (int j = 1; j < arr.Length-1; j++)
		{
			// Backslashes become line breaks before the split. Fields are split on every comma,
			// with no quoting.
			VelriNex.App.item[j-1] = arr[j].Replace("\\", Environment.NewLine).Split(new string[] {","},StringSplitOptions.None);
		}
	}
	
	//-----------------------------------------------------------------------
	// Name     : LoadProdCSV
	// Content  : CSVを開いて置き換える
	//-----------------------------------------------------------------------
	private void LoadProdCSV(string csv)
	{
		string   [] arr    = csv.Replace("\r",string.Empty).Split(new string[] {"\n"},StringSplitOptions.None);
		if (arr.Length < 2) 
		{
			return;
		}
		
		// Same layout as the item table: the first and last lines are dropped and the remaining
		// rows are stored in order.
		VelriNex.App.chara = new string   [arr.Length-2][];
		
		for (int j = 1; j < arr.Length-1; j++)
		{
			VelriNex.App.chara[j-1] = arr[j].Replace("\\", Environment.NewLine).Split(new string[] {","},StringSplitOptions.None);
		}
	}
	
	//-----------------------------------------------------------------------
	// Name     : LoadFloorCSV
	// Content  : CSVを開いて置き換える
	//-----------------------------------------------------------------------
	private void LoadFloorCSV(string csv)
	{
		string   [] arr    = csv.Replace("\r",string.Empty).Split(new string[] {"\n"},StringSplitOptions.None);
		if (arr.Length < 2) 
		{
			return;
		}
		
		// Same layout as the item table: the first and last lines are dropped and the remaining
		// rows are stored in order.
		VelriNex.App.stagedata = new string   [arr.Length-2][];
		
		for (int j = 1; j < arr.Length-1; j++)
		{
			VelriNex.App.stagedata[j-1] = arr[j].Replace("\\", Environment.NewLine).Split(new string[] {","},StringSplitOptions.None);
		}
	}
	
	//-----------------------------------------------------------------------
	// Name     : LoadSimplePopupCSV
	// Content  : CSVを開いて置き換える
	//-----------------------------------------------------------------------
	private void LoadSimplePopupCSV(string csv)
	{
		VelriNex.App.simplePopup = new Dictionary<string, string[]>();
		
		string   [] arr    = csv.Replace("\r",string.Empty).Split(new string[] {"\n"},StringSplitOptions.None);
		if (arr.Length < 2) 
		{
			return;
		}
		
		// Unlike the array tables, every line is considered, including the first. Each row is
		// stored whole under its first field, so cluster[0] repeats the key.
		for (int i = 0; i < arr.Length; i++)
		{	
			string [] cluster = arr[i].Replace("\\", Environment.NewLine).Split(new string[] {","},StringSplitOptions.None);
			if(cluster.Length < 2)
			{
				continue;
			}
			// The first row for a key wins; later duplicates are logged and skipped.
			if(VelriNex.App.simplePopup.ContainsKey(cluster[0]))
			{
				Debug.Log("simplepopup duplicate key:" + cluster[0]);
				continue;
			}
			
			VelriNex.App.simplePopup.Add(cluster[0], cluster);
		}
	}

	//-----------------------------------------------------------------------
	// Name     : EncryptRJ256
	// Content  : シリアルキーの暗号化
	//-----------------------------------------------------------------------
	public static string EncryptRJ256(string prm_key,
	                                  string prm_iv,
	                                  string prm_text_to_encrypt)
	{
		string sToEncrypt = prm_text_to_encrypt;
		
		RijndaelManaged rj = new RijndaelManaged();
		// Zero padding fills the last 32-byte block with zeros, so the output length is a multiple
		// of 32 bytes. For example, a 40-byte input encrypts to 64 bytes, which Base64 turns into
		// 88 characters.
		rj.Padding = PaddingMode.Zeros;
		rj.Mode = CipherMode.CBC;
		// 256-bit blocks are a Rijndael setting that AES itself does not offer; both sizes are set
		// before CreateEncryptor receives the key and IV bytes.
		rj.KeySize = 256;
		rj.BlockSize = 256;
		
		byte[] key = new byte[0];
		byte[] IV  = new byte[0];
		byte[] xBuff   ;
		
		// The string bytes are used as they are, with no hashing or key derivation.
		key = System.Text.Encoding.UTF8.GetBytes(prm_key);
		IV  = System.Text.Encoding.UTF8.GetBytes(prm_iv);
		
		ICryptoTransform encryptor = rj.CreateEncryptor(key, IV);
		
		MemoryStream msEncrypt = new MemoryStream();
		
		CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
		
		xBuff = System.Text.Encoding.UTF8.GetBytes(sToEncrypt);
		
		csEncrypt.Write( xBuff, 0, xBuff.Length ); 
		
		// FlushFinalBlock writes the padded last block into the memory stream, so ToArray must
		// come after it.
		csEncrypt.FlushFinalBlock(); 
		
		byte[] xOut = msEncrypt.ToArray();
		
		csEncrypt.Dispose();
		encryptor.Dispose();
		rj.Clear();
		
		// Base64 turns the ciphertext into text that fits a form field.
		return Convert.ToBase64String(xOut);
	}
	
	//-----------------------------------------------------------------------
	// Name     : ChipAPI
	// Content  : チップシステムA
	//-----------------------------------------------------------------------
	public void ChipAPI(string actionType, int deltaChip, Action<bool> callback)
	{
		Debug.Log("actionType:" + actionType + ",deltaChip:" + deltaChip);
		
		ChipQueue queue = new ChipQueue();
		queue.m_callback = callback;
		queue.m_actionType = actionType;
		queue.m_deltaChip = deltaChip;
		
		// Only enqueues: the request is sent on a later Update, so the callback never runs before
		// ChipAPI returns.
		chipQueue.Enqueue(queue);
	}
	
	//-----------------------------------------------------------------------
	// Name     : ServerErrorDialog
	// Content  : エラー用ダイアログ
	//-----------------------------------------------------------------------
	public void ServerErrorDialog()
	{
		// The countdown moves only when this method runs, once per failed chip reply, so it is not
		// a wall-clock delay. With the timer at 0, a failure shows the check-network dialog, and
		// closing that dialog sets the timer to timeServerError.
		if (timerServerError > 0) {
			
			// Subtracts one frame's deltaTime. With 1.0 s and frames of about 0.016 s, many
			// failures are needed before the timer reaches 0. While an error dialog holds
			// timeScale at 0, deltaTime is 0 and the countdown does not move.
			timerServerError -= Time.deltaTime;

			if (timerServerError <= 0) {
				// serverErrorCnt only ever increases, so once it reaches 3, every later countdown
				// that runs out offers the quit dialog.
				serverErrorCnt++;

				if (serverErrorCnt >= 3) {

					string headline = String.Empty;
					string message = String.Empty;

					if(VelriNex.User.language == "Japanese")
					{
						headline = "接続エラー";
						message = "\nこのアプリはネットワークに接続する必要があります。\nネットワークが不安定なため、アプリを終了してもよろしいでしょうか?\n";
					}
					else
					{
						headline = "Interrupte connection.";
						message = "\nThis app you need to connect to the network.\nBecause the network is unstable, you sure you want to end this app?\n";
					}

					// The guard comes after the text is chosen but before anything is shown, so a
					// dialog already on screen suppresses this one entirely.
					if( isShowErrorDialog == true ) {
						return;
					}
					isShowErrorDialog = true;
					DialogManager.instance.SetLabel("YES", "NO", "CLOSE");

					// Game time pauses until the callback restores it. Update still runs, so
					// queued chip requests keep being sent.
					Time.timeScale = 0f; //時間を止める
					DialogManager.instance.ShowSelectDialog(headline, message,
					                                        (bool b)=>
					                                        {
						Time.timeScale = 1f; //時間を元に戻す

						isShowErrorDialog = false;

						//経過時間の設定
						timerServerError = timeServerError;

						// Only a true answer quits; any other answer leaves the app running with
						// the countdown restarted.
						if(b == true)
						{
							Application.Quit();
						}
					}
					);
				}
			}
			
			
		} else {

			// Reached when the countdown is 0 or below. It shows the check-network dialog, which
			// has a single submit button; closing it restarts the countdown.
			string headline = String.Empty;
			string message = String.Empty;
			
			if(VelriNex.User.language == "Japanese")
			{
				headline = "接続エラー";
				message = "\nこのアプリはネットワークに接続する必要があります。\n今一度ネットワーク環境をお確かめください。\n";
			}
			else
			{
				headline = "Interrupte connection.";
				message = "\nThis app you need to connect to the network.\nCould you check your network environment again?\n";
			}

			if( isShowErrorDialog == true ) {
				return;
			}
			isShowErrorDialog = true;

			Time.timeScale = 0f; //時間を止める
			DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
			DialogManager.instance.ShowSubmitDialog(headline, message, 
			                                        (bool b)=>
			                                        {
				Time.timeScale = 1f; //時間を元に戻す
				isShowErrorDialog = false;

				//経過時間の設定
				timerServerError = timeServerError;

			});
		}
	}


	/// <summary>
	/// Set when Update starts a _ChipAPI coroutine and cleared at its end, so at most one chip
	/// request is in flight.
	/// </summary>
	private bool isChipLock;

	// Update メソッド
	public void Update ()
	{

		if (isChipLock == false)
		{
			if(chipQueue.Count >= 1)
			{
				isChipLock = true;
				StartCoroutine(_ChipAPI(chipQueue.Dequeue()));
			}
		}

		// The download part runs only while status is 1. Status 0 means idle, and 2 means Download
		// found the archive's folder already unpacked.
		if (status == 0 || status == 2 || www == null) {
			return;
		}

		// A failed transfer is disposed and status returns to 0, the same as idle, and no file is
		// written.
		if (www.error != null)
		{
			Debug.Log("Failed : " + www.error);
			www.Dispose();
			status = 0;
			return;
		}

		progress = www.progress;

		waitTimer += Time.deltaTime;

		if (www.isDone)
		{
			// Files are written under the name Download chose; for a split zip that name carries
			// the _n.downloadfile suffix.
			if(dataType == "txt")
			{
				File.WriteAllText(Application.persistentDataPath + "/" + filename, www.text);
			}
			else if(dataType == "zip")
			{
				File.WriteAllBytes(Application.persistentDataPath + "/zip/" + filename, www.bytes);
				// Only an unsplit archive is unzipped here; split parts are just stored in zip/.
				if(splitcnt == 0)
				{
					Zipper.UnZip(Application.persistentDataPath + "/zip/" + filename, 0);
				}
			}
			else
			{
				File.WriteAllBytes(Application.persistentDataPath + "/" + filename, www.bytes);
			}

			www.Dispose();
			// Status returns to 0, not 2, after a successful write.
			status = 0;
		}
	}

	IEnumerator _ChipAPI(ChipQueue cq)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		form.AddField("pass", pass);
		form.AddField("time", time);
		// The key is the encryption of uid, pass and the last server time plus a fixed suffix;
		// each reply replaces time, and the key follows it.
		form.AddField("key", ServerManager.EncryptRJ256(ServerManager.sKey, ServerManager.sIV, uid + pass + time + "YOUR_SALT"));
		form.AddField("device", device);
		form.AddField("ac", cq.m_actionType);
		form.AddField("dc", cq.m_deltaChip);

		// Missing car and noah preferences are created as 0, so both fields are always posted.
		if(!PlayerPrefs.HasKey("car")) {
			PlayerPrefs.SetInt("car", 0);
		}
		if(!PlayerPrefs.HasKey("noah")) {
			PlayerPrefs.SetInt("noah", 0);
		}

		form.AddField("car", PlayerPrefs.GetInt("car"));
		form.AddField("noah", PlayerPrefs.GetInt("noah"));

		// tracking_id is added only when an IDManager exists and its trackingID is not empty.
		if( IDManager.instance != null && IDManager.instance.trackingID != String.Empty ) {
			form.AddField("tracking_id", IDManager.instance.trackingID);
		}

		using (WWW www = new WWW(VelriNex.Server.AMS_CHIP_API, form))
		{
			yield return www;

			Debug.Log(www.text);
			
			// エラー判定
			if(www.error != null) 
			{
				
				ServerErrorDialog();

				if(cq.m_callback != null)
				{
					cq.m_callback(false);
				}
			}
			else
			{
				// A valid reply has exactly four '|'-separated fields: function, current chip
				// count, added chips and the next time value, for example "login|120|30|t1".
				string[] split = www.text.Split('|');

				/***	目次	***/
				//>> 0 function
				//>> 1 chip
				//>> 2 add_chip
				//>> 3 time
				/*******/
				if(split.Length != 4) {
					ServerErrorDialog();
					
					if(cq.m_callback != null)
					{
						cq.m_callback(false);
					}
					
				} else {

					// The chip count goes straight into User.chip; if it doesn't parse, TryParse
					// sets it to 0.
					int.TryParse(split[1], out VelriNex.User.chip);
					int dc = 0;
					int.TryParse(split[2], out dc);
					time = split[3];

					// With both a requested gain and a server bonus, one dialog shows their sum;
					// for example, m_deltaChip 10 and dc 5 display 15. The callback runs only when
					// that dialog is closed.
					if(cq.m_deltaChip > 0 && dc > 0) {
						DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
						DialogManager.instance.ShowSubmitDialog(string.Format(VelriNex.Server.GetBind("get_chip_mes_" + VelriNex.User.languageFile), cq.m_deltaChip+dc), (bool res)=>{
							//マネー増加時の設定
							if(cq.m_callback != null)
							{
								cq.m_callback(true);
							}
						});
					} else if(cq.m_deltaChip > 0) {
						// Only the requested gain is shown, and the callback waits for the dialog.
						DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
						DialogManager.instance.ShowSubmitDialog(string.Format(VelriNex.Server.GetBind("get_chip_mes_" + VelriNex.User.languageFile), cq.m_deltaChip), (bool res)=>{
							if(cq.m_callback != null)
							{
								cq.m_callback(true);
							}
						});
					} else if(dc > 0) {
						// Only the server's added chips are shown; for example, a login or resume
						// with dc 5 displays 5.
						DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
						DialogManager.instance.ShowSubmitDialog(string.Format(VelriNex.Server.GetBind("get_chip_mes_" + VelriNex.User.languageFile), dc), (bool res)=>{
							if(cq.m_callback != null)
							{
								cq.m_callback(true);
							}
						});
					}
					//マネーに変化がなかったらそのまま
					else {
						// With no positive gain or bonus, including requests with a negative
						// delta, the callback runs at once.
						if(cq.m_callback != null)
						{
							cq.m_callback(true);
						}
					}
					
				}
				
			}

			// Reached on every path, including errors, so even a failed login marks the server as
			// initialised and frees the queue for the next request.
			isServerInited = true; //接続時の処理が終わったところ
			isChipLock = false; //処理終わり
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Runs when the app returns to the foreground; the resume request is skipped until a chip
		// request has finished.
		if(pauseStatus == false)
		{
			if (isServerInited == false) {
				return;
			}

			StartCoroutine(LateConnectChip());
		}
	}

	IEnumerator LateConnectChip()
	{
		// WaitForSeconds uses scaled time, so while an error dialog holds timeScale at 0 the
		// resume request waits too.
		yield return new WaitForSeconds(1.0f);
		ChipAPI("resume", 0, (bool res)=>{
			//なにもしない
		});
	}

	//-----------------------------------------------------------------------
	// Name     : Download
	// Content  : ファイルのダウンロードを行います。
	//-----------------------------------------------------------------------
	public bool Download(string url, string name, string type, float wait, int split = 0)
	{
		// Returns false only while another transfer is running; every other outcome returns true,
		// including those that fetch nothing.
		if (status == 1) {
			return false;
		}

		if (type == "conf") {
			//config形式の時の設定
		} else if (type == "zip") {

			// An archive counts as installed when a folder named after it without ".zip" exists;
			// for example, "stage1.zip" is checked as persistentDataPath/stage1.
			string unzipFilePath = Application.persistentDataPath + "/" + name.Replace(".zip", string.Empty);


			if (Directory.Exists(unzipFilePath) == true)
			{
				status = 2;
				return true;
			}
			else
			{
				// If only the archive is on disk, it is unzipped here and no request is made.
				if (File.Exists(Application.persistentDataPath + "/zip/" + name))
				{
					status = 0;

					Zipper.UnZip(Application.persistentDataPath + "/zip/" + name, 0);

					return true;
				}
			}
		} else {
			// Other types are skipped when a file of that name already exists, without checking
			// its contents.
			if (File.Exists(Application.persistentDataPath + "/" + name))
			{
				status = 0;

				return true;
			}
		}

		WWWForm form = new WWWForm();

		form.AddField("appname", VelriNex.Server.APP_ROOT_DIRECTORY);

		if( type == "zip" && split > 0 )
		{
			// Split parts get the index appended to both url and name; for example, split 2 turns
			// "a.zip" into "a.zip_2.downloadfile".
			url = string.Format(url + "_{0}.downloadfile", "" + split);
			name = string.Format(name + "_{0}.downloadfile", "" + split);

			//zip分割ダウンロードしたファイルだった場合
			if(File.Exists(Application.persistentDataPath + "/zip/" + name))
			{
				status = 0;
				return true;
			}
		}
		form.AddField("filename", name);
		form.AddField("datatype", type);
		form.AddField("platform", "Android");


		// Only the request is started here. Status 1 blocks further Download calls, and Update
		// polls the transfer each frame and uses the fields below to write the file.
		this.www = new WWW(url, form);
		filename = name;
		dataType = type;
		waitTimer = 0.0f;
		status = 1;
		progress = 0.0f;
		splitcnt = split;
		return true;
	}
	
	
	//-----------------------------------------------------------------------
	// Name     : GetNowTime
	// Content  : 現在時刻を取得
	//-----------------------------------------------------------------------
	public IEnumerator GetNowTime(Action<bool> callback)
	{
		// Clearing time first means a failed request leaves it empty, and the next chip request is
		// signed with an empty time.
		time = string.Empty;
		using (WWW www = new WWW(VelriNex.Server.AMS_TIME))
		{
			yield return www;


			
			// エラー判定
			if(www.error != null) 
			{
				if(callback != null)
				{
					callback(false);
				}
				yield break;
			}
			
			time = www.text;

			long nowTimer = 0;

			// Only a positive number counts as success, and the previous resumeTimer is kept in
			// oldResumeTimer before the new value is stored. Text that is not numeric stays in
			// time, but the callback gets false.
			if(long.TryParse(time, out nowTimer) && nowTimer > 0) {

				VelriNex.App.oldResumeTimer = VelriNex.App.resumeTimer;

				VelriNex.App.resumeTimer = nowTimer;

				if(callback != null)
				{
					callback(true);
				}
				yield break;
			}
		}
		if(callback != null)
		{
			callback(false);
		}
	}

	//-----------------------------------------------------------------------
	// Name     : GetNowTimeFormat
	// Content  : 書式付きの現在時刻を取得
	//-----------------------------------------------------------------------
	public IEnumerator GetNowTimeFormat()
	{
		// Same request without a callback: callers read time after the coroutine ends, and it
		// stays empty on error.
		time = string.Empty;
		using (WWW www = new WWW(VelriNex.Server.AMS_TIMEFORMAT))
		{
			yield return www;

			// エラー判定
			if(www.error != null) 
			{
				yield break;
			}

			time = www.text;
		}
	}
}
