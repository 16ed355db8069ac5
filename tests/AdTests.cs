/*
 * Exercises AdManager and the ad, offer-wall and campaign plug-ins by booting the game on the test
 * host, advancing simulated time with Host.Run, and asserting on the lines the plug-ins write to
 * Host.Log. Rates and Banners set the weights that decide which network is picked. Count counts
 * log lines from a given index, so each check sees only its own output. Ready, ToMain, Resume and
 * Roll are the shared steps the tests build on. Dispose resets App's static tutorial and window
 * state between tests, because static fields carry over from one test to the next.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using VelriNex;
using Xunit;

// AdManager and the ad, wall and campaign plug-ins as the game drives them
public class AdTests : IDisposable
{
	// the next test's new game: in the tutorial, no window
	public void Dispose()
	{
		// Array.Clear sets every flag to false, which undoes ToMain, since ToMain sets them all to
		// true to skip the tutorial.
		Array.Clear(App.isTutorial, 0, App.isTutorial.Length);
		App.nowWindowObj = App.nowPopupObj = null;
	}

	// the stand-in's Random has no seed: a single non-zero weight makes the pick certain
	static void Rates(string type, params float[] w)
	{
		string[] n = { "admob", "amoad", "amoad_webview", "chartboost" };
		// Each key is built from the type and the network name. For example, Rates("pause", 1, 0,
		// 0, 0) sets inter_rate_jp_pause_admob to "1" and the amoad, amoad_webview and chartboost
		// keys to "0". w needs at least four entries.
		for (int i = 0; i < 4; i++) Server.bind["inter_rate_jp_" + type + "_" + n[i]] = w[i].ToString();
	}

	// banner weights are read once by AdManager.Init (and again at each step of a roll: change them between rolls)
	static void Banners(params float[] w)
	{
		string[] f = { "rateBannerAdMob", "rateBannerAMoAd", "rateBannerAMoAdWebview", "rateBannerNoah" };
		// The private float fields are written by reflection in the order AdMob, AMoAd, AMoAd
		// webview, Noah. A misspelled name gives a null FieldInfo and a NullReferenceException.
		for (int i = 0; i < 4; i++) typeof(AdManager).GetField(f[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AdManager.ins, w[i]);
	}

	static int Count(int from, string text)
	{
		int n = 0;
		// The match is on a substring. For example, "show interstitial" matches both "AdMob: show
		// interstitial" and "AMoAd: show interstitial", but not the webview or Chartboost lines.
		for (int i = from; i < Host.Log.Count; i++) if (Host.Log[i].Contains(text)) n++;
		return n;
	}

	// booted, the start interstitial closed and its window over
	static void Ready()
	{
		TestGame.Boot();
		Assert.True(Host.RunUntil(() => AdManager.ins.isInited, 5));
		Host.Run(1.5f);
	}

	// a new game in Main past the tutorial (App keeps the floor and scene flags of the last game)
	static void ToMain()
	{
		App.floor = App.stage = 1;
		App.isStoryModeAnim = App.isNextStageAnim = App.isGameOverAnim = App.isRetryStageAnim = false;
		TestGame.ToMain();
		// The tutorial flags are set after TestGame.ToMain has run, and Dispose clears them again.
		for (int i = 0; i < App.isTutorial.Length; i++) App.isTutorial[i] = true;
	}

	static void Resume()
	{
		Host.Pause(true);
		Host.Pause(false);
		// A pause followed by an unpause stands for one trip to the background and back. The 1.5 s
		// run lets any interstitial shown on resume close before the next step, which is why J10
		// can expect exactly one close after three resumes.
		Host.Run(1.5f);
	}

	static void Roll()
	{
		// This starts the banner roll directly, without a resume, and the 1 s run lets it settle
		// before the asserts.
		AdManager.ins.StartCoroutine(AdManager.ins.ShowBanner());
		Host.Run(1);
	}

	[Fact]
	public void J09_BannerRollsAndSwitchesOnResume()
	{
		TestGame.Boot();
		// The first banner may come from either kind, so the test waits for either log line before
		// fixing the weights.
		Assert.True(Host.RunUntil(() => TestGame.Logged("show banner") || TestGame.Logged("show webview banner"), 5));
		Host.Run(1);
		Banners(1, 0, 0, 0);
		Resume();
		Assert.True(AD_AdMob.ins.isBannerShow);
		int from = Host.Log.Count;
		Banners(0, 1, 0, 0);
		Resume();
		var log = Host.Log.GetRange(from, Host.Log.Count - from);
		int hide = log.IndexOf("AdMob: hide banner");
		// The lines are taken only from the switch. If AMoAd never shows, IndexOf gives -1 and the
		// order check fails. The message dumps those lines.
		Assert.True(hide >= 0 && hide < log.IndexOf("AMoAd: show banner"), string.Join("\n", log));
		Assert.False(AD_AdMob.ins.isBannerShow);
		// 切り替えを待つ間にインターが来たら、その間はバナーを出さない
		Banners(1, 0, 0, 0);
		// The roll starts 0.1 s before the interstitial call. The checks at 0.8 s and 1.8 s after
		// the start bracket the wait: no AdMob banner while it is held back, then the banner once
		// the wait has passed.
		AdManager.ins.StartCoroutine(AdManager.ins.ShowBanner());
		Host.Run(0.1f);
		AdManager.ins.DeactiveInterstitial(1);
		Host.Run(0.7f);
		Assert.False(AD_AdMob.ins.isBannerShow);
		Host.Run(1);
		Assert.True(AD_AdMob.ins.isBannerShow);
	}

	[Fact]
	public void BannerRollLeavesNoahOutWhileHidden()
	{
		Ready();
		Banners(1, 0, 0, 0);
		Roll();
		Banners(0, 0, 0, 1);
		// While isHideForClose is set, a roll weighted only to Noah keeps the AdMob banner from
		// the previous roll instead of showing Noah. Clearing the flag lets the next roll switch
		// over.
		AD_NoahManager.instance.isHideForClose = true;
		Roll();
		Assert.False(AD_NoahManager.instance.isShowingBanner);
		Assert.True(AD_AdMob.ins.isBannerShow);
		AD_NoahManager.instance.isHideForClose = false;
		Roll();
		Assert.True(AD_NoahManager.instance.isShowingBanner);
		Assert.False(AD_AdMob.ins.isBannerShow);
	}

	[Fact]
	public void J10_InterstitialsAtStartEveryThirdResumeAndEveryFifthScreen()
	{
		ToMain();
		Assert.True(Host.RunUntil(() => AdManager.ins.isInited, 5));
		Host.Run(1.5f);
		Rates("pause", 1, 0, 0, 0);
		int from = Host.Log.Count;
		for (int i = 1; i <= 3; i++)
		{
			Resume();
			// The count runs from before the first resume, so the expected totals are 0, 0, 1.
			// This also checks that the first two resumes show nothing.
			Assert.Equal(i == 3 ? 1 : 0, Count(from, "AdMob: show interstitial"));
		}
		Assert.Equal("pause_inter", AdManager.ins.interstitial_type);
		Assert.Equal(1, Count(from, "AdMob: close interstitial"));

		// footer screen changes: trans_interstitial_cnt 5 (the count is kept across games)
		Rates("trans", 0, 1, 0, 0);
		// Five open-and-close pairs on the shop make ten footer screen changes, and only one AMoAd
		// interstitial is expected from them.
		from = Host.Log.Count;
		for (int i = 0; i < 5; i++)
		{
			TestGame.Tap("Footer/bt_shop");
			TestGame.Tap("ShopCanvas/bt_close");
		}
		Assert.Equal(1, Count(from, "AMoAd: show interstitial"));
		Assert.Equal("trans_inter", AdManager.ins.interstitial_type);
	}

	[Fact]
	public void InterstitialPickFollowsWeightsAndSettings()
	{
		Ready();
		string[] shown = { "AdMob: show interstitial", "AMoAd: show interstitial", "AMoAd: show webview_interstitial", "Chartboost: interstitial shown and closed at tap_inter" };
		for (int i = 0; i < 4; i++)
		{
			var w = new float[4];
			w[i] = 1;
			Rates("tap", w);
			int from = Host.Log.Count;
			AdManager.ins.ShowInterstitial("tap_inter");
			Host.Run(1.2f);
			for (int j = 0; j < 4; j++) Assert.Equal(i == j ? 1 : 0, Count(from, shown[j]));
		}
		// no weight, or interstitials off: nothing shown, the callback runs at once
		Rates("tap", 0, 0, 0, 0);
		// Each pass weights one network only and runs 1.2 s so that its interstitial closes before
		// the next pass. Exactly the matching log line must appear.
		int runs = 0, start = Host.Log.Count;
		AdManager.ins.ShowInterstitial("tap_inter", () => runs++);
		Host.Run(1.2f);
		Rates("tap", 1, 0, 0, 0);
		Server.bind["admode_inter"] = "0";
		AdManager.ins.ShowInterstitial("tap_inter", () => runs++);
		// This assert comes straight after the call with admode_inter at "0", without running any
		// frames, so the callback must have run synchronously there.
		Assert.Equal(2, runs);
		Assert.Equal(0, Count(start, "show interstitial"));
	}

	[Fact]
	public void SecondInterstitialInsideTheWindowIsNotShownAndCallbackRunsOnce()
	{
		Ready();
		Rates("tap", 1, 0, 0, 0);
		// The callback has not run at the call. It runs by 0.6 s, and a show made then with
		// DelayInterCallback stays hidden. The third call, 1.1 s after the first, is past the
		// window and shows.
		int runs = 0, from = Host.Log.Count;
		AdManager.ins.ShowInterstitial("tap_inter", () => runs++);
		Assert.Equal(0, runs);
		Host.Run(0.6f);
		Assert.Equal(1, runs);
		AdManager.ins.DelayInterCallback();
		AdManager.ins.ShowInterstitial("tap_inter");
		Assert.Equal(1, runs);
		Assert.Equal(1, Count(from, "AdMob: show interstitial"));
		Host.Run(0.5f);
		AdManager.ins.ShowInterstitial("tap_inter");
		Assert.Equal(2, Count(from, "AdMob: show interstitial"));
	}

	[Fact]
	public void AutoProdAndTotalProdCountersShowAtTheirMarks()
	{
		// This total is set before the main loop loads the marks, so 1000 counts as passed and
		// 10000 is the next mark.
		App.ruikeiProd = 5000;
		ToMain();
		Assert.True(Host.RunUntil(() => AdManager.ins.isInited, 5));
		Host.Run(1.5f);
		Rates("autoprod", 1, 0, 0, 0);
		Rates("total_prod", 1, 0, 0, 0);
		int from = Host.Log.Count;
		// autoprod_interstitial_range 1-10|11-100, cnt 5|10: the fifth ashigaru hired
		App.prod = 1e6;
		TestGame.Tap("Footer/bt_home");
		TestGame.Tap("Btn_AutoProd_0");
		for (int i = 1; i <= 5; i++)
		{
			TestGame.Tap("CharaPopup/AnimRoot/bt_buy");
			Assert.Equal(i == 5 ? 1 : 0, Count(from, "admob inter"));
		}
		Assert.Equal("autoprod_inter", AdManager.ins.interstitial_type);
		Host.Run(1.2f);

		// MasterTotalProdInter.csv 1000,10000,100000,...: the main loop loads it at the total it has, marks already passed never show
		int runs = 0;
		AdManager.ins.OnShowTotalProdInter = () => runs++;
		Assert.Equal(1, Count(from, "admob inter"));
		// Adding 2,000,000 passes 10000, 100000 and 1000000 at once. One frame shows only the
		// 10000 mark, and the 100000 mark shows after the window.
		App.AddProd(2000000);
		Host.Frame();
		Assert.Equal(2, Count(from, "admob inter"));
		Assert.Equal("total_prod_inter", AdManager.ins.interstitial_type);
		Assert.Equal(10000, AdManager.ins.GetTotalProdAfterShowInter());
		// one mark a call, none inside the window
		Host.Run(1.2f);
		Assert.Equal(1, runs);
		Assert.Equal(3, Count(from, "admob inter"));
		Assert.Equal(100000, AdManager.ins.GetTotalProdAfterShowInter());
	}

	[Fact]
	public void J11_FreePopupWallsAndRewardVideo()
	{
		ToMain();
		PlayerPrefs.SetInt("unlock_use_chara_buy", 1);
		TestGame.Tap("Footer/bt_shop");
		TestGame.Tap("ShopContents/FreeNoah");

		TestGame.Tap("Btn_Wall_1");
		string id = SystemInfo.deviceUniqueIdentifier;
		var sb = new StringBuilder();
		// The expected crypt value is the lowercase hex SHA-1 of the device id followed by the
		// key, recomputed here so that it can be compared with the URL the wall loads.
		foreach (byte b in SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(id + "stand-in-api-key"))) sb.Append(b.ToString("x2"));
		Assert.True(TestGame.Logged("WebViewObject: load http://car.mobadme.jp/spg/spnew/YOUR_MEDIA_ID/1234/index.php?user_id=" + id + "&crypt=" + sb));
		// Going back from the web wall logs a zero-chip reward action and removes the
		// WebViewObject.
		TestGame.Tap("CARewardManager/BackApp");
		Assert.True(TestGame.Logged("actionType:car,deltaChip:0"));
		Assert.Null(Host.Find("WebViewObject"));

		TestGame.Tap("Btn_Wall_2");
		Assert.True(TestGame.Logged("Tapjoy: show offer wall"));
		TestGame.Tap("Btn_Wall_3");
		Assert.True(TestGame.Logged("Noah: open offer wall"));
		int chip = User.chip;
		TestGame.Tap("Btn_Wall_4");
		Assert.True(Host.RunUntil(() => User.chip == chip + 10, 5), "chip " + User.chip);
	}

	[Fact]
	public void J12_CampaignPointNotifiesAndSessionsFollowPause()
	{
		// careward_key and tapjoy_stage_cpe floor_10: the clear of floor 9 tells nobody, that of floor 10 both
		BattleTests.Play(9);
		// A very high speed makes the 20-unit hold clear floor 9. That first clear must notify
		// neither IGAWorks nor Tapjoy, and the clear of floor 10 must notify both.
		App.charaSpeed[1] = 1e9;
		Host.Hold(TestGame.Find("Tap"), 20);
		Assert.True(App.isNextStageAnim);
		Assert.False(TestGame.Logged("NotifyPid") || TestGame.Logged("notify pid"));
		TestGame.Tap("NextStagePopup/Buttons/bt_next");
		Host.Hold(TestGame.Find("Tap"), 5);
		Assert.Equal(10, App.floor);
		Assert.True(App.isNextStageAnim);
		Assert.True(TestGame.Logged("IGAWorks: first time experience NotifyPid"));
		Assert.True(TestGame.Logged("Tapjoy: notify pid stand-in-cpe-id"));

		int from = Host.Log.Count;
		// Each pause and each unpause must end or start exactly one IGAWorks session.
		Host.Pause(true);
		Assert.Equal(1, Count(from, "IGAWorks: end session"));
		Host.Pause(false);
		Assert.Equal(1, Count(from, "IGAWorks: start session"));
	}
}
