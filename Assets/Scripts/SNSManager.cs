/*
 * Shares the app's text, URL and a PNG image to Android apps or LINE, and rewards a successful
 * share under a per-period limit. The public Share/PostTo* methods fill in the server-supplied
 * text and URL, then hand off to ActionSend (an Android SEND intent) or to a LINE URL. Each route
 * then reports "OK" to an OnPost* handler. That handler runs limitCallShare, and when the share is
 * allowed and App.isPostBoost is set, LateShare grants chips. The share count and the next reset
 * time persist in PlayerPrefs between runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Text;
using UnityEngine.UI;
using VelriNex;

public class SNSManager : MonoBehaviour
{
	/// <summary>アプリ内シェア・投稿機能のテキスト</summary>
	public string shareText = string.Empty;
	/// <summary>アプリ内シェア・投稿機能のURL</summary>
	public string shareURL = string.Empty;
	/// <summary>アプリ内シェア・投稿機能のImagePath</summary>
	public string defaultImagePath = string.Empty;

	/// <summary>シェア・投稿機能の回数オーバー時</summary>
	public string limitShare_limit_mes = string.Empty;
	/// <summary>
	/// Set nine hours past the Unix epoch, so server seconds added to it format as UTC+9 clock
	/// time.
	/// </summary>
	private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 9, 0, 0, DateTimeKind.Utc);

	// Activityクラスを作っておく
	private static AndroidJavaObject clazz = null;
	/// <summary>
	/// Cached across calls; filled on the first ActionSend from UnityPlayer.currentActivity.
	/// </summary>
	private static AndroidJavaObject activity = null;

	/// <summary>
	/// Set by the first Start; later copies destroy themselves, so ActionSend can call back through
	/// it.
	/// </summary>
	public static SNSManager instance;

	#region	:::::呼び出し用メソッド(他クラスから呼ぶ)

	/// <summary>
	/// アプリ内シェア
	/// </summary>
	public void Share()
	{
		// These overloads pass true so the PNG at defaultImagePath is attached; the string
		// arguments are ignored anyway.
		Share(string.Empty, string.Empty, string.Empty, true);
	}

	/// <summary>
	/// Facebookへ投稿(暗黙的な呼び出し)
	/// </summary>
	public void PostToFacebook()
	{
		PostToFacebook(string.Empty, string.Empty, string.Empty, true);
	}

	/// <summary>
	/// Twitterへ投稿(暗黙的な呼び出し)
	/// </summary>
	public void PostToTwitter()
	{
		PostToTwitter(string.Empty, string.Empty, string.Empty, true);
	}

	/// <summary>
	/// LINEへ投稿(暗黙的な呼び出し)
	/// </summary>
	public void PostToLINE()
	{
		PostToLINE(string.Empty, string.Empty, string.Empty, true);
	}

	#endregion

	#region:::::ResourceFilesを書き出さないと不具合が起こる為、呼び出す

	/// <summary>
	/// Copies a Resources texture through a temporary RenderTexture into a new Texture2D, so it can
	/// be encoded to PNG even when the source texture is not readable.
	/// </summary>
	public void SetSNSImage(string resourcesPath)
	{
		var file = (Resources.Load(resourcesPath) as Texture2D);

		// 1. Create a temporary RenderTexture of the same size as the texture
		RenderTexture tmp = RenderTexture.GetTemporary( file.width, file.height);

		// 2. Blit the pixels on texture to the RenderTexture
		Graphics.Blit(file, tmp);

		// 3. Create a new readable Texture2D to copy the pixels to it
		Texture2D myTexture2D = new Texture2D( file.width, file.height);

		// 4. Copy the pixels from the RenderTexture to the new Texture
		myTexture2D.ReadPixels( new Rect(0, 0, file.width, file.height), 0, 0);

		// 5. Release the temporary RenderTexture
		RenderTexture.ReleaseTemporary(tmp);

		// 6. Get the bytes from the final texture as PNG
		byte[] data = myTexture2D.EncodeToPNG();
		// defaultImagePath is assigned only in Init, so this must run after Init has finished.
		File.WriteAllBytes(defaultImagePath, data);
	}

	#endregion

	#region	:::::呼び出し用メソッド(他クラスから呼ぶ)

	/// <summary>
	/// アプリ内シェア
	/// </summary>
	public void Share(string text, string url = "", string imagePath = "", bool useDefaultPath = false)
	{
		//txtに格納
		text = App.Rep(shareText);
		// The text and url arguments are always replaced by the configured share text and URL;
		// only imagePath and useDefaultPath affect the result.
		url = shareURL;
		if (useDefaultPath)
			imagePath = defaultImagePath;

		// Adsが邪魔しない様に
		AdManager.ins.DeactiveInterstitial(999);

		// Opens a chooser with no target package, then reports success through the Facebook
		// handler, so generic shares count against the same limit.
		share( text, url, imagePath);
	}

	/// <summary>
	/// Facebookへ投稿(暗黙的な呼び出し)
	/// </summary>
	public void PostToFacebook(string text, string url = "", string imagePath = "", bool useDefaultPath = false)
	{
		//txtに格納
		text = App.Rep(shareText);
		url = shareURL;
		if (useDefaultPath)
			imagePath = defaultImagePath;

		// Adsが邪魔しない様に
		AdManager.ins.DeactiveInterstitial(999);

		// onPostToFacebook drops imagePath, so Facebook receives text and URL only.
		onPostToFacebook(text, url, imagePath);
	}

	/// <summary>
	/// Twitterへ投稿(暗黙的な呼び出し)
	/// </summary>
	public void PostToTwitter(string text, string url = "", string imagePath = "", bool useDefaultPath = false)
	{
		//txtに格納
		text = App.Rep(shareText);
		url = shareURL;
		if (useDefaultPath)
			imagePath = defaultImagePath;
		
		// Adsが邪魔しない様に
		AdManager.ins.DeactiveInterstitial(999);

		onPostToTwitter(text, url, imagePath);
	}

	/// <summary>
	/// LINEへ投稿(暗黙的な呼び出し)
	/// </summary>
	public void PostToLINE(string text, string url = "", string imagePath = "", bool useDefaultPath = false)
	{
		//txtに格納
		text = App.Rep(shareText);
		url = shareURL;
		// Even with the default path, the image goes to LINE only when the server bind
		// is_line_using_image equals "1"; otherwise only text and URL are sent.
		if (useDefaultPath)
			imagePath = defaultImagePath;

		// Adsが邪魔しない様に
		AdManager.ins.DeactiveInterstitial(999);

		// byOld では、画像がある場合に２個危なるという不具合が起きた
		if (Server.GetBind("is_line_using_image") == "1")
			onPostToLINE(text, url, imagePath);
		else
			onPostToLINE(text, url, string.Empty);

	}

	#endregion

	#region	シェア・投稿機能　制限

	/// <summary>
	/// コルーチン 制限つきシェア・投稿機能実行
	/// </summary>
	/// <returns>制限情報</returns>
	public IEnumerator limitCallShare(Action<bool> callback)
	{
		// Refreshes ServerManager.instance.time, a string of seconds. The result is ignored, and
		// the emptiness check below detects failure.
		yield return StartCoroutine(ServerManager.instance.GetNowTime((bool res) => {
			return;
		}));

		// A missing server time denies the share without touching the saved count.
		if (ServerManager.instance.time == string.Empty)
		{
			Debug.Log("時間取得に失敗.");
			callback(false);
			yield break;
		}

		int nowCallCnt = 0;

		// 現在の呼び出し回数のキャッシュが残っていたら反映する
		if (PlayerPrefs.HasKey("nowCallCnt"))
			nowCallCnt = PlayerPrefs.GetInt("nowCallCnt");

		// 現在時間を取得し、UNIX変換する
		long nowTime = 0;
		// If parsing fails, nowTime stays 0.
		long.TryParse(ServerManager.instance.time, out nowTime);

		// 前回呼び出し後の時間変換済みキャッシュから、日付が跨いでいるかどうか判定して、回数をリセットする
		long oldTime = 0;
		// oldTime is the stored moment at which the count resets, not the last call time; it is
		// absent until the first allowed share.
		if (PlayerPrefs.HasKey("oldTime"))
			long.TryParse(PlayerPrefs.GetString("oldTime"), out oldTime);

		// 回数取得
		int callLimit = 0;
		int.TryParse(Server.GetBind("limitShare_limit"), out callLimit);

		// MEMO:フォーマットは、マニュアル参照
		long nowTime0 = 0;
		long oldTime0 = 0;
		// Both moments are formatted with the server's limitShare_diff pattern and parsed back as
		// numbers. A digits-only pattern yields a value that grows with time, while any non-digit
		// output leaves 0.
		long.TryParse(UNIX_EPOCH.AddSeconds(nowTime).ToString(Server.GetBind("limitShare_diff")), out nowTime0);
		long.TryParse(UNIX_EPOCH.AddSeconds(oldTime).ToString(Server.GetBind("limitShare_diff")), out oldTime0);

		// On this path the callback is not invoked.
		if (nowTime0 == 0 || oldTime0 == 0)
		{
			Debug.Log("データの取得に失敗");
			yield break;
		}

		// 日付が下回ったら回数リセット
		if (nowTime0 >= oldTime0)
			nowCallCnt = 0;

		long diffTime = 0;

		// 投稿回数が制限値を超えていない場合
		if (nowCallCnt < callLimit)
		{
			// Example: with a limit of 3 and a saved count of 2, the count becomes 3 and the share
			// is allowed. The next call, made before the reset moment, sees 3 < 3 fail and is
			// refused.
			nowCallCnt++;
			callback(true);

			long.TryParse(Server.GetBind("limitShare_diff_time"), out diffTime);

			// Each allowed share moves the reset moment to now plus limitShare_diff_time seconds,
			// so the window restarts from the latest share.
			PlayerPrefs.SetString("oldTime", "" + (nowTime + diffTime));
		}
		else
		{
			callback(false);
			// The refusal message replaces %next_time% with the stored reset moment and %newline%
			// with a line break.
			DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
			DialogManager.instance.ShowSubmitDialog(
				limitShare_limit_mes.Replace("%next_time%", UNIX_EPOCH.AddSeconds(oldTime).ToString(Server.GetBind("limitShare_next_time_range"))
				).Replace("%newline%", Environment.NewLine)
				, (bool res) => { return; }
			);
		}

		// 最後に回数を保存
		PlayerPrefs.SetInt("nowCallCnt", nowCallCnt);
	}

	#endregion

	/// <summary>
	/// Grants the reward with no limit check, then clears the boost flag.
	/// </summary>
	public void OnNonLimitShare()
	{
		ShareProcess();
		ShareDataInit();
	}

	public void OnPostFacebook(string status)
	{
		Debug.Log("OnPostFacebook " + status);
		if (status == "OK")
		{
			// The callback runs synchronously inside limitCallShare, so ShareProcess reads
			// App.isPostBoost before ShareDataInit clears it.
			StartCoroutine(limitCallShare((bool resLimitCallShare) => {
				// 回数制限でシェアできるなら.
				if (resLimitCallShare)
				{
					ShareProcess();
				}
				
				ShareDataInit();
				return;
			}));
		}
		else if (status == "Cancel")
		{
			// Any status other than "OK" ends the share without a reward.
			ShareDataInit();
			Debug.Log("OnPostFacebook Cancel");
		}
		else
		{
			ShareDataInit();
			Debug.Log("OnPostFacebook NotFound");
		}
	}

	public void OnPostTwitter(string status)
	{
		Debug.Log("OnPostTwitter " + status);
		if (status == "OK")
		{
			StartCoroutine(limitCallShare((bool resLimitCallShare) => {
				// 回数制限でシェアできるなら.
				if (resLimitCallShare)
				{
					ShareProcess();
				}

				ShareDataInit();
				return;
			}));
		}
		else if (status == "Cancel")
		{
			ShareDataInit();
			Debug.Log("OnPostTwitter Cancel");
		}
		else
		{
			ShareDataInit();
			Debug.Log("OnPostTwitter NotFound");
		}
	}

	public void OnPostLINE(string status)
	{
		Debug.Log("OnPostLINE " + status);
		if (status == "OK")
		{
			StartCoroutine(limitCallShare((bool resLimitCallShare) => {
				// 回数制限でシェアできるなら.
				if (resLimitCallShare)
				{
					ShareProcess();
				}

				ShareDataInit();
				return;
			}));
		}
		else if (status == "Cancel")
		{
			ShareDataInit();
			Debug.Log("OnPostLINE Cancel");
		}
		else
		{
			ShareDataInit();
			Debug.Log("OnPostLINE NotFound");
		}
	}

	/// <summary>
	/// Clears the flag that makes a share eligible for chips.
	/// </summary>
	private void ShareDataInit()
	{
		App.isPostBoost = false;
	}

	/// <summary>シェア実行の一連の流れ</summary>
	private void ShareProcess()
	{
		// The chip reward is given only when the share began with App.isPostBoost set.
		if (App.isPostBoost)
			StartCoroutine(LateShare());
	}

	/// <summary>
	/// クッキーチップ反映
	/// </summary>
	private IEnumerator LateShare()
	{
		// Waits one second before calling the chip API.
		yield return new WaitForSeconds(1.0f);

		int chip = 0;
		// A missing or non-numeric shareChip value sends 0 chips.
		int.TryParse(Server.GetBind("shareChip"), out chip);
		ServerManager.instance.ChipAPI("share", chip, (bool res) =>
		{
			// The review checkpoint runs whatever the API result is.
			ReviewManager.instance.CheckPoint_Share();
			return;
		});
	}

	private void Start()
	{
		//必ず初めに行わなければならない処理.
		if (instance != null)
		{
			// Duplicate managers from reloaded scenes are destroyed, keeping the first instance.
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			// The object's name becomes "SNSManager".
			gameObject.name = this.GetType().ToString();
			StartCoroutine(Init());
		}
	}

	private IEnumerator Init()
	{
		//サーバー側の初期化が終了するまで待機.
		while (!ServerManager.instance.isServerInited)
		{
			// Server binds are read only after the server reports it is initialised, so the share
			// fields stay empty until then.
			yield return null;
		}

		//status txt reading
		shareText = Server.GetBind("share_text_" + User.languageFile);
		shareURL = Server.GetBind("share_url");
		limitShare_limit_mes = Server.GetBind("limitShare_limit_mes_" + User.languageFile);
		// SetSNSImage writes the PNG here, and shares that use the default path attach it from
		// here.
		defaultImagePath = Application.persistentDataPath + "/Img/src.png";
	}

	void share(string text, string url, string imagePath)
	{
		ActionSend(text, url, imagePath, null);
		// The chooser returns immediately, so "OK" here means the chooser was shown, not that a
		// post was made.
		OnPostFacebook("OK");
	}

	void onPostToFacebook(string text, string url, string imagePath)
	{
		// The imagePath argument is not used; the intent is sent as text/plain.
		ActionSend(text, url, string.Empty, "com.facebook.katana");
	}

	void onPostToTwitter(string text, string url, string imagePath)
	{
		ActionSend(text, url, imagePath, "com.twitter.android");
	}

	void onPostToLINE(string text, string url, string imagePath)
	{
		// Text and URL are escaped separately, so the " - " joining them stays unescaped.
		text = WWW.EscapeURL(text, System.Text.Encoding.UTF8);
		url = WWW.EscapeURL(url, System.Text.Encoding.UTF8);

		string type;
		string value;
		if (string.IsNullOrEmpty(imagePath))
		{
			// 画像指定がなかった場合
			type = "text";
			value = text;
			if (!string.IsNullOrEmpty(url))
			{
				value += " - " + url;
			}
			string query = string.Format("line://msg/{0}/{1}", type, value);
			Application.OpenURL(query);
		}
		else
		{
			// 画像指定があった場合
			type = "image";
			value = imagePath;
			string query = string.Format("line://msg/{0}{1}", type, value);
			Application.OpenURL(query);
		}
		// LINE success is reported right after the URL is opened.
		OnPostLINE("OK");
	}

	void ActionSend(string text, string url, string imagePath, string packageName)
	{
		using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent"))
		{
			intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
			// The MIME type follows the image path: image/png with an image, text/plain without
			// one.
			intent.Call<AndroidJavaObject>("setType", string.IsNullOrEmpty(imagePath) ? "text/plain" : "image/png");
			if (!string.IsNullOrEmpty(packageName))
			{
				intent.Call<AndroidJavaObject>("setPackage", packageName);
			}
			if (!string.IsNullOrEmpty(url))
			{
				// Example: text "Hi" and url "u" become "Hi\tu" in the TEXT extra.
				text = text + "\t" + url;
			}
			if (!string.IsNullOrEmpty(text))
			{
				intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
			}
			if (!string.IsNullOrEmpty(imagePath))
			{
				AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
				AndroidJavaObject file = new AndroidJavaObject("java.io.File", imagePath);
				// The image is passed as a file Uri built from the absolute path.
				intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uri.CallStatic<AndroidJavaObject>("fromFile", file));
			}
			// The chooser has an empty title, and INITIAL_INTENTS lists the same intent again.
			AndroidJavaObject chooser = intent.CallStatic<AndroidJavaObject>("createChooser", intent, "");
			chooser.Call<AndroidJavaObject>("putExtra", "android.intent.extra.INITIAL_INTENTS", new AndroidJavaObject[] { intent });

			// Activityクラスにキャッシュあるか
			if (activity == null)
			{
				if (clazz == null) clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				// Fetched once and reused for every later share.
				activity = clazz.GetStatic<AndroidJavaObject>("currentActivity");
			}
			activity.Call("startActivity", chooser);

			// Only the Facebook and Twitter package names report success here; a null package (the
			// generic share) reports through share() instead.
			if (packageName == "com.facebook.katana")
				instance.OnPostFacebook("OK");

			if (packageName == "com.twitter.android")
				instance.OnPostTwitter("OK");
		}
	}

}
