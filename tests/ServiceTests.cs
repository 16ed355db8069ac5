/*
 * Drives the purchase, indicator, sprite loading, review and share services through the running
 * game, and checks chips, saved counters, opened URLs and dialog text. Each test starts a game
 * with TestGame (Fresh and ToMain, or just Boot). It then taps UI paths or calls the service
 * singletons, and lets game time pass with Host.Run or Host.RunUntil before asserting. Dialog and
 * Answer read and answer whatever popup the dialog manager shows. The review tests rely on
 * PlayerPrefs counters that carry between boots of one data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VelriNex;
using Xunit;

// J13-J17: 課金、インジケーター、スプライト、レビュー、シェア
public class ServiceTests
{
	/// <summary>
	/// Path prefix of the dialog manager's popup; Dialog reads its Message child and Answer taps
	/// one of its buttons by name.
	/// </summary>
	const string DLG = "ManagerManager/DialogManager/Dialog/";

	// 開いているダイアログの文(なければnull)
	internal static string Dialog()
	{
		// GameObject.Find only sees active objects, so a closed dialog reads as null rather than
		// as empty text.
		GameObject m = GameObject.Find(DLG + "Message");
		return m == null ? null : m.GetComponent<TextMesh>().text;
	}

	internal static void Answer(string bt) { TestGame.Tap(DLG + bt); }

	internal static void NewGame()
	{
		TestGame.Fresh();
		TestGame.ToMain();
	}

	// チュートリアル後の本編でショップのボタンを押す
	static void Shop(string button)
	{
		NewGame();
		// Marks the first-run tutorial done after loading Main, because the tutorial keeps the
		// shop closed until then.
		App.isTutorial[(int)TUTORIAL_GROUP.FIRST] = true;
		TestGame.Tap("Footer/bt_shop");
		TestGame.Tap("ShopCanvas/ShopContents/" + button);
	}

	static void BootAll()
	{
		TestGame.Boot();
		// Purchases need the billing manager with its three SKUs loaded, so this waits for that,
		// with a limit of 10.
		Assert.True(Host.RunUntil(() => InAppBillingManager.instance != null && InAppBillingManager.instance.skuID.Length == 3, 10));
	}

	[Fact]
	public void J13_IABPopupBuyFailsOnTheUnpaidStore()
	{
		Shop("Sale");
		// The three packs give 100, 550 and 1200 chips; the tapped second button is the 550 one,
		// matching the log line below.
		Assert.Equal(new[] { 100, 550, 1200 }, InAppBillingManager.instance.getChip);
		GameObject ind = IndicatorManager.instance.indicator;
		int chip = User.chip;
		TestGame.Tap("IABPopup/AnimRoot/Btn_IAB_2");
		// 依頼の一覧(Hideが書き出す)に課金の依頼があり、失敗で消えた
		Assert.True(TestGame.Logged("list:InAppBillingManager"));
		// The indicator shown for the purchase request is off again after the failure, and the
		// chip count is unchanged.
		Assert.False(ind.activeSelf);
		Assert.True(TestGame.Logged("purchaseFailedEvent: not paid: chip_550"));
		Assert.Equal(chip, User.chip);
	}

	// 払うのはテストだけ: ストアの返事をOpenIABEventManagerのハンドラへ送る
	[Fact]
	public void PaidPurchaseIsConsumedAndCredited()
	{
		BootAll();
		GameObject store = InAppBillingManager.instance.gameObject;
		int chip = User.chip;
		// SendMessage calls the named handler on the store object directly, as if the store had
		// answered, so 550 chips are credited and announced.
		store.SendMessage("OnPurchaseSucceeded", "{\"sku\":\"chip_550\"}");
		Assert.True(Host.RunUntil(() => Dialog() != null, 5));
		Assert.Equal("チップを550枚獲得しました！", Dialog());
		Assert.Equal(chip + 550, User.chip);
		Assert.True(TestGame.Logged("IGAWorks: buy chip_550"));
		Answer("bt_close");
		// 在庫に残った購入は問い合わせで消費され、知らないSKUは加算しない
		store.SendMessage("OnQueryInventorySucceeded", "{\"purchaseMap\":{\"chip_100\":{\"sku\":\"chip_100\"}}}");
		Assert.True(Host.RunUntil(() => User.chip == chip + 650, 5));
		Answer("bt_close");
		// An unknown SKU is only logged as not found: no dialog opens and the total stays at chip
		// + 650.
		store.SendMessage("OnConsumePurchaseSucceeded", "{\"sku\":\"chip_9\"}");
		Host.Run(1);
		Assert.True(TestGame.Logged("NotFound:chip_9"));
		Assert.Null(Dialog());
		Assert.Equal(chip + 650, User.chip);
	}

	[Fact]
	public void J14_IndicatorAndTimePauseFollowRequests()
	{
		NewGame();
		IndicatorManager im = IndicatorManager.instance;
		EnemyView enemy = TestGame.Find("EnemyController").GetComponent<EnemyView>();
		GameObject a = new GameObject("A"), b = new GameObject("B");
		// Two requests are open; while any is, the enemy view is disabled, but the ad and
		// indicator managers and the UI background keep running.
		im.Show(a);
		im.Show(b);
		Assert.True(im.indicator.activeSelf);
		Assert.False(enemy.enabled);
		// the indicator and the UI keep running
		Assert.True(AdManager.instance.enabled && im.enabled);
		Assert.True(TestGame.Find("HomeScene/Battle/Bg").GetComponent<UnityEngine.UI.Image>().enabled);
		// Hiding one request leaves the other, so after 0.2 s the indicator is still shown and the
		// enemy still paused.
		im.Hide(a);
		Host.Run(0.2f);
		Assert.True(im.indicator.activeSelf && !enemy.enabled);
		// a request whose object is gone is dropped
		UnityEngine.Object.Destroy(b);
		Host.Run(0.2f);
		Assert.False(im.indicator.activeSelf);
		Assert.True(enemy.enabled);
	}

	[Fact]
	public void J15_GetSpriteOfEveryKind()
	{
		TestGame.Boot();
		var got = new Dictionary<DownloadManager.DOWNLOAD_TYPE, Sprite[]>();
		bool failed = false;
		DownloadManager dm = DownloadManager.instance;
		// Each callback stores its sprites under its kind, so six kinds should arrive, while the
		// missing WWW file must never call back.
		dm.GetSprite(DownloadManager.DOWNLOAD_TYPE.LOCAL, "share_icon.png", s => got[DownloadManager.DOWNLOAD_TYPE.LOCAL] = s);
		// フォルダ: RESOURCEはその名の1枚、RESOURCE_MULTIは中の全部
		dm.GetSprite(DownloadManager.DOWNLOAD_TYPE.RESOURCE, "Prefab/Popup", s => got[DownloadManager.DOWNLOAD_TYPE.RESOURCE] = s);
		dm.GetSprite(DownloadManager.DOWNLOAD_TYPE.RESOURCE_MULTI, "Prefab/Popup", s => got[DownloadManager.DOWNLOAD_TYPE.RESOURCE_MULTI] = s);
		dm.GetSprite(DownloadManager.DOWNLOAD_TYPE.ASSETBUNDLE, "Img", "share_icon", s => got[DownloadManager.DOWNLOAD_TYPE.ASSETBUNDLE] = s);
		dm.GetSprite(DownloadManager.DOWNLOAD_TYPE.ASSETBUNDLE_MULTI, "screenshot/popup", "clear_raion01", s => got[DownloadManager.DOWNLOAD_TYPE.ASSETBUNDLE_MULTI] = s);
		dm.GetSprite(DownloadManager.DOWNLOAD_TYPE.WWW, "Img/share_icon.png", s => got[DownloadManager.DOWNLOAD_TYPE.WWW] = s);
		dm.GetSprite(DownloadManager.DOWNLOAD_TYPE.WWW, "Img/none.png", s => failed = true);
		Assert.True(Host.RunUntil(() => got.Count == 6, 5));
		// Runs half a second more so that a late callback for the missing file would still set
		// failed before it is checked.
		Host.Run(0.5f);
		Assert.False(failed);
		Assert.True(TestGame.Logged("Failed Load WWW:/Img/none.png"));
		Assert.Equal("Popup", Assert.Single(got[DownloadManager.DOWNLOAD_TYPE.RESOURCE]).name);
		// RESOURCE_MULTI returns one sprite per file in the folder on disk, the first named
		// BoostPopup, while RESOURCE returns only the one named after the folder.
		Assert.Equal(Directory.GetFiles(Path.Combine(Host.AssetsRoot, "Resources/Prefab/Popup")).Length, got[DownloadManager.DOWNLOAD_TYPE.RESOURCE_MULTI].Length);
		Assert.Equal("BoostPopup", got[DownloadManager.DOWNLOAD_TYPE.RESOURCE_MULTI][0].name);
		Assert.Equal("clear_raion01", Assert.Single(got[DownloadManager.DOWNLOAD_TYPE.ASSETBUNDLE_MULTI]).name);
		// 取ってきた1x1のPNGから作った絵
		Assert.Equal(1f, Assert.Single(got[DownloadManager.DOWNLOAD_TYPE.LOCAL]).rect.width);
		Assert.Equal(1f, Assert.Single(got[DownloadManager.DOWNLOAD_TYPE.ASSETBUNDLE]).rect.width);
		Assert.Equal(1f, Assert.Single(got[DownloadManager.DOWNLOAD_TYPE.WWW]).rect.width);
	}

	[Fact]
	public void J16_ReviewPopupOpensTheStoreAndRewardsOnce()
	{
		Shop("Review");
		int chip = User.chip;
		TestGame.Tap("ReviewPopup/AnimRoot/bt_review");
		// The first review tap opens the store page and grants 10 chips with a dialog.
		Assert.Contains("market://details?id=com.example.bakumatsushoot", Host.Opened);
		Assert.True(Host.RunUntil(() => Dialog() != null, 5));
		Assert.Equal("チップを10枚獲得しました！", Dialog());
		Answer("bt_close");
		// A second tap opens the store page again but grants nothing: no dialog, and the chips
		// stay at chip + 10.
		TestGame.Tap("ReviewPopup/AnimRoot/bt_review");
		Host.Run(2);
		Assert.Equal(2, Host.Opened.FindAll(u => u.StartsWith("market:")).Count);
		Assert.Null(Dialog());
		Assert.Equal(chip + 10, User.chip);
	}

	// 催促: シェア3回ごと・5階のクリア・起動と停止の回数で出て、答えた回数が上限に達すると出ない
	[Fact]
	public void ReviewCheckPointsCountAndLeadUpToTheLimit()
	{
		string data = TestGame.NewFolder();
		BattleTests.Play(4, data);
		// Play counted this start as one; the three shares that follow raise the first prompt, on
		// the third share.
		Assert.Equal(1, PlayerPrefs.GetInt("nowStartUpCnt"));
		ReviewManager rm = ReviewManager.instance;
		rm.CheckPoint_Share();
		rm.CheckPoint_Share();
		Assert.Null(Dialog());
		rm.CheckPoint_Share();
		Assert.Equal("Are you enjoying the game?", Dialog());
		Answer("bt_yes");
		Assert.Equal("Would you write a review?", Dialog());
		Answer("bt_no");
		// A huge speed lets the held taps clear the floor quickly; this clear shows the next-stage
		// popup but no prompt, and the next floor's clear raises the second one.
		App.charaSpeed[1] = 1e9;
		Host.Hold(TestGame.Find("Tap"), 15);
		Assert.True(App.isNextStageAnim);
		Assert.Null(Dialog());
		TestGame.Tap("NextStagePopup/Buttons/bt_next");
		Host.Hold(TestGame.Find("Tap"), 15);
		// Declining the first question leads to the mail question, and yes opens the mail link.
		Answer("bt_no");
		Assert.Equal("Would you send us your opinion by mail?", Dialog());
		Answer("bt_yes");
		Assert.Contains("mailto:support@studio.example", Host.Opened);
		// 起動で1、停止のたびに1つ数え、5回目の起動で催促
		for (int i = 2; i < 5; i++)
		{
			// Each pause and resume counts one more start, so the counter reads 2, 3 and 4; the
			// boot by ToMain is the fifth, which prompts and resets the counter to 0.
			Host.Pause(true);
			Host.Pause(false);
			Host.Run(0.2f);
			Assert.Equal(i, PlayerPrefs.GetInt("nowStartUpCnt"));
		}
		TestGame.ToMain(data);
		Assert.Equal("Are you enjoying the game?", Dialog());
		Assert.Equal(0, PlayerPrefs.GetInt("nowStartUpCnt"));
		Answer("bt_no");
		Answer("bt_no");
		// Three prompts have been answered, which reaches the limit: the character-buy check point
		// now shows nothing, the share count stays 3, and no store page was opened.
		Assert.Equal(3, PlayerPrefs.GetInt("lead_review_or_mail_cnt"));
		rm = ReviewManager.instance;
		rm.CheckPoint_CharaBuy(2, 5);
		Assert.Null(Dialog());
		Assert.Equal(3, PlayerPrefs.GetInt("shareCnt"));
		Assert.False(Host.Opened.Exists(u => u.StartsWith("market:")));
	}

	// 壁: wallは1つ、or_wallは全部を解く。条件が外れると閉じる
	[Fact]
	public void ReviewUnlocksAndLocksTheWall()
	{
		// The setting is changed as soon as the server settings are bound, before the review
		// manager reads it.
		TestGame.Boot(null, () => Server.bind["use_virtual_coin_less_or_equal"] = "or_wall");
		ReviewManager rm = ReviewManager.instance;
		Assert.False(rm.InvisibleWallButton());
		rm.CheckPoint_CharaBuy(2, 5);
		// Declining both questions sets unlock_use_chara_buy to 1, yet the wall button stays
		// hidden while the player has chips.
		Answer("bt_no");
		Answer("bt_no");
		Assert.Equal(1, PlayerPrefs.GetInt("unlock_use_chara_buy"));
		Assert.False(rm.InvisibleWallButton());
		// With 0 chips the button shows on the next frame, and with 30 chips it hides again.
		User.chip = 0;
		Host.Frame();
		Assert.True(rm.InvisibleWallButton());
		User.chip = 30;
		Host.Frame();
		Assert.False(rm.InvisibleWallButton());
	}

	[Fact]
	public void J17_ShareBoostPostsRewardsAndCounts()
	{
		Shop("ShareBoost");
		int chip = User.chip;
		TestGame.Tap("ShareBoostPopup/AnimRoot/share_03");
		Assert.Contains("line://msg/image" + Application.persistentDataPath + "/share_icon.png", Host.Opened);
		Assert.True(Host.RunUntil(() => Dialog() != null, 5));
		Assert.Equal("チップを5枚獲得しました！", Dialog());
		Answer("bt_close");
		Assert.Equal(1, PlayerPrefs.GetInt("shareCnt"));
		TestGame.Tap("ShareBoostPopup/AnimRoot/share_02");
		Assert.Contains(Host.Opened, o => o.Contains("pkg=com.twitter.android") && o.Contains("STREAM=file://" + Application.persistentDataPath + "/share_icon.png"));
		Assert.True(Host.RunUntil(() => Dialog() != null, 5));
		Answer("bt_close");
		Assert.Equal(chip + 10, User.chip);
		Assert.Equal(2, PlayerPrefs.GetInt("shareCnt"));
	}

	// 1日3回まで、4回目は次の時刻を知らせる。日が変われば数え直す
	[Fact]
	public void ShareDailyLimit()
	{
		TestGame.Fresh();
		TestGame.Boot();
		SNSManager sns = SNSManager.instance;
		// Three posts in one day pass without a dialog and set nowCallCnt to 3.
		for (int i = 0; i < 3; i++)
		{
			sns.PostToLINE();
			Host.Run(0.3f);
		}
		Assert.Null(Dialog());
		Assert.Equal(3, PlayerPrefs.GetInt("nowCallCnt"));
		sns.PostToLINE();
		Host.Run(0.3f);
		long old = long.Parse(PlayerPrefs.GetString("oldTime"));
		// The expected next time is the saved oldTime, in seconds, added to the Unix epoch moved
		// nine hours ahead, formatted as month/day hour:minute.
		string next = new DateTime(1970, 1, 1, 9, 0, 0).AddSeconds(old).ToString("MM/dd HH:mm");
		Assert.Equal("今日のシェアは上限に達しました。" + Environment.NewLine + next + "以降にまたシェアしてください。", Dialog());
		Answer("bt_close");
		// Moving oldTime back by 86400 seconds, one day, makes the next post count as a new day,
		// so the count restarts at 1.
		PlayerPrefs.SetString("oldTime", "" + (old - 86400));
		sns.PostToLINE();
		Host.Run(0.3f);
		Assert.Null(Dialog());
		Assert.Equal(1, PlayerPrefs.GetInt("nowCallCnt"));
		Assert.Equal(5, Host.Opened.FindAll(u => u.StartsWith("line://msg/")).Count);
	}
}
