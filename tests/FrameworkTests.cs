/*
 * Boots the game against the server at Server.APP_ROOT and checks the framework layer: the manager
 * chain and title load, binding of server settings and tables even under a culture with decimal
 * commas, the download manager's fetch-once and zip handling, server time, the advertising ID sent
 * with chip calls, and the memory-warning handler. All tests share global state in App, User,
 * Server and ServerManager.instance, so any test that repoints a URL, the culture or the platform
 * puts it back in a finally block. TestGame.Logged is used to see which login, tracking and
 * failure lines were written.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using GameServerStandIn;
using UnityEngine;
using VelriNex;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void J01_BootInitsEveryManagerAndLoadsTitle()
	{
		TestGame.Boot();
		Assert.True(ManagerManager.instance.isInitedAllManager);
		Assert.True(AdManager.instance.isInited);
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void J02_ServerDataBindsSettingsLoadsTablesAndLogsIn()
	{
		// Clearing the tables, the language directory and norma_text first means every later
		// assertion sees a value loaded by this boot, not one left by an earlier test.
		App.item = App.chara = App.stagedata = null;
		App.num = null;
		App.simplePopup = null;
		User.languageDir = "";
		App.UpdateLang("norma_text", "");
		// 保存済みの設定ファイルはリリースでは残る
		string dir = TestGame.NewFolder();
		File.WriteAllText(dir + "/" + App.confFileName, "kept");
		// 小数点がコンマの端末でも表の小数を読む
		CultureInfo c = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so reading the tables with the current culture would
		// misread values such as tap_damage_growth 1.1 checked below.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			TestGame.Boot(dir);
		} finally {
			CultureInfo.CurrentCulture = c;
		}
		Assert.True(File.Exists(dir + "/" + App.confFileName));
		Assert.True(File.Exists(Application.persistentDataPath + "/share_icon.png"));
		Assert.Equal("30", Server.GetBind("start_chip"));
		Assert.Equal("jp", User.languageDir);
		Assert.Equal("クリアまで:{0}/{1}", App.GetLang("norma_text"));
		Assert.Equal(1.1f, App.num["tap_damage_growth"]);
		Assert.Equal("2F", App.stagedata[1][1]);
		Assert.NotEmpty(App.item);
		Assert.NotEmpty(App.chara);
		Assert.Equal("ようこそ", App.simplePopup["welcome"][1]);
		Assert.True(TestGame.Logged("login|30|0|"));
		Assert.Equal(30, User.chip);
	}

	// 取得が終わるまで回す
	static void Fetch(string url, string name, string type, int split = 0)
	{
		// Fetch asserts only that Download accepted the request, then runs until status is no
		// longer 1 or five seconds pass; callers check the files themselves.
		Assert.True(ServerManager.instance.Download(url, name, type, 0, split));
		Host.RunUntil(() => ServerManager.instance.status != 1, 5);
	}

	[Fact]
	public void J04_DownloadFetchesFilesOnceAndUnzips()
	{
		TestGame.Boot();
		ServerManager sm = ServerManager.instance;
		// Waiting for the title to finish its own downloads leaves the manager idle for the
		// requests below.
		Assert.True(Host.RunUntil(TitleInited, 5));
		string dl = Server.AMS_DOWNLOAD, zip = Server.APP_ROOT + "/sample.zip";
		string my = Application.persistentDataPath + "/", data = GameServer.FindDataDir() + "/";
		Assert.True(sm.Download(dl, "in_game_const.txt", "txt", 0));
		// A second request while the first is still running is refused, so one download runs at a
		// time.
		Assert.False(sm.Download(dl, "bakumatsushoot.txt", "conf", 0));
		Host.Run(0.2f);
		Assert.Equal(File.ReadAllText(data + "in_game_const.txt"), File.ReadAllText(my + "in_game_const.txt"));
		// 手元にあれば取り直さない、conf は毎回取る
		File.WriteAllText(my + "in_game_const.txt", "old");
		File.WriteAllText(my + "bakumatsushoot.txt", "old");
		Fetch(dl, "in_game_const.txt", "txt");
		Fetch(dl, "bakumatsushoot.txt", "conf");
		Fetch(dl, "Img/share_icon.png", "png");
		// none.txt is absent on the server: no local file is left and "Failed : " is logged.
		Fetch(dl, "none.txt", "txt");
		Assert.Equal("old", File.ReadAllText(my + "in_game_const.txt"));
		Assert.Equal(File.ReadAllBytes(data + "bakumatsushoot.txt"), File.ReadAllBytes(my + "bakumatsushoot.txt"));
		Assert.Equal(File.ReadAllBytes(data + "Img/share_icon.png"), File.ReadAllBytes(my + "Img/share_icon.png"));
		Assert.False(File.Exists(my + "none.txt"));
		Assert.True(TestGame.Logged("Failed : "));
		// 分割 zip は部品ごとに一度だけ
		Fetch(zip, "sample.zip", "zip", 1);
		Fetch(zip, "sample.zip", "zip", 2);
		Assert.Equal(File.ReadAllBytes(data + "sample.zip_2.downloadfile"), File.ReadAllBytes(my + "zip/sample.zip_2.downloadfile"));
		// Asking for part 1 again is accepted but leaves status at 0, so a part already on disk is
		// not fetched again.
		Assert.True(sm.Download(zip, "sample.zip", "zip", 0, 1));
		Assert.Equal(0, sm.status);
		// タイトルが落として展開した zip
		foreach (string z in new[] { "icon", "item_popup", "se" })
			using (ZipArchive a = ZipFile.OpenRead(data + z + ".zip"))
				foreach (ZipArchiveEntry e in a.Entries)
					Assert.True(File.Exists(my + e.FullName), e.FullName);
		// 次の起動では取りに行かない(行けば失敗する)、消えたフォルダは手元の zip から
		File.WriteAllText(my + "se/touch.mp3", "old");
		Directory.Delete(my + "item_popup", true);
		TestGame.Boot(my);
		// AMS_DOWNLOAD is repointed after Boot but before the title's downloads run; any attempt
		// would then log "Failed : ", which the asserts below rule out.
		Server.AMS_DOWNLOAD = Server.APP_ROOT + "/none.php";
		try {
			Assert.True(Host.RunUntil(TitleInited, 5));
		} finally {
			Server.AMS_DOWNLOAD = dl;
		}
		Assert.False(TestGame.Logged("Failed : "));
		Assert.Equal("old", File.ReadAllText(my + "se/touch.mp3"));
		Assert.True(File.Exists(my + "item_popup/item_thum_1.png"));
	}

	/// <summary>
	/// True once TitleView exists and its TitleModel reports isInited; used as the wait condition
	/// before and after the second boot.
	/// </summary>
	static bool TitleInited()
	{
		GameObject t = Host.Find("TitleView");
		return t != null && t.GetComponent<TitleModel>().isInited;
	}

	[Fact]
	public void J05_ServerTimeSetsResumeTimersAndTellsTheCallback()
	{
		TestGame.Boot();
		ServerManager sm = ServerManager.instance;
		// 5 acts as a marker: GetNowTime moves it to oldResumeTimer and sets resumeTimer to the
		// server's Unix time in seconds, checked to be within five seconds of now.
		App.resumeTimer = 5;
		bool? told = null;
		sm.StartCoroutine(sm.GetNowTime(r => told = r));
		Host.Run(0.2f);
		Assert.True(told);
		Assert.Equal(5, App.oldResumeTimer);
		Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - App.resumeTimer, 0, 5);
		// GetNowTimeFormat leaves the local time in sm.time as "yyyy/MM/dd HH:mm:ss".
		sm.StartCoroutine(sm.GetNowTimeFormat());
		Host.Run(0.2f);
		Assert.InRange((DateTime.Now - DateTime.ParseExact(sm.time, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture)).TotalSeconds, 0, 5);
		// 数字でない返事、つながらないとき
		string t = Server.AMS_TIME;
		// The first URL answers with a text file instead of a number and the second points at a
		// port with no listener; both must pass false to the callback.
		foreach (string url in new[] { Server.APP_ROOT + "/in_game_const.txt", "http://127.0.0.1:1/time.php" }) {
			told = null;
			Server.AMS_TIME = url;
			try {
				sm.StartCoroutine(sm.GetNowTime(r => told = r));
				Host.Run(0.2f);
			} finally {
				Server.AMS_TIME = t;
			}
			Assert.False(told);
		}
	}

	[Fact]
	public void J22_AdvertisingIdIsReadTrackedAndSentWithChipCalls()
	{
		TestGame.Boot();
		string id = File.ReadAllText(Application.persistentDataPath + "/advertising_id.txt").Trim();
		Assert.Equal(id, IDManager.instance.trackingID);
		Assert.True(TestGame.Logged("tracking|30|0|"));
		// The Recorder captures the chip call's form so the tracking_id field can be read.
		using (var rec = new ServerTests.Recorder("x|30|0|1")) {
			ServerManager.instance.ChipAPI("x", 0, null);
			Host.Run(0.2f);
			Assert.Contains("tracking_id=" + id, rec.Forms[0]);
		}
		// iOS: Java側に触れず、IDは OnGetIDFA で届く
		Application.platform = RuntimePlatform.IPhonePlayer;
		try {
			TestGame.Boot();
			// On iPhone the ID arrives as an OnGetIDFA message to IDManager, and the same tracking
			// call is logged; the finally restores Android for later tests.
			Host.Send("IDManager", "OnGetIDFA", "idfa-1");
			Host.Run(0.2f);
		} finally {
			Application.platform = RuntimePlatform.Android;
		}
		Assert.False(TestGame.Logged("not on Android"));
		Assert.True(TestGame.Logged("tracking|30|0|"));
		Assert.Equal("idfa-1", IDManager.instance.trackingID);
	}

	[Fact]
	public void J23_MemoryWarningCollectsAndUnloads()
	{
		TestGame.Boot();
		Sprite s = Resources.Load<Sprite>("Img/none");
		Host.Send("MemoryManager", "DidReceiveMemoryWarning", "memory low");
		Assert.True(TestGame.Logged("memory low"));
		// After the warning the same path must load a different Sprite object, showing loaded
		// resources were unloaded.
		Assert.NotSame(s, Resources.Load<Sprite>("Img/none"));
	}
}
