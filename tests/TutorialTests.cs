using System;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

// J29 first-run tutorial and navigation, J31 offline progress; BackGroundManager's offline gold.
public class TutorialTests
{
	static void Mes(int n) { for (int i = 0; i < n; i++) TestGame.Tap("TutorialController/Mes"); }

	static string Said() { return TestGame.Find("TutorialController/Mes/Text").GetComponent<Text>().text; }

	static void Step(string path, int progress)
	{
		TestGame.Tap(path);
		Assert.Equal(progress, TutorialController.progress);
	}

	[Fact]
	public void J29_TheFirstRunTutorialLiftsEachGateAsThePlayerDoesEachStep()
	{
		TestGame.Fresh();
		string data = TestGame.NewFolder();
		TestGame.ToMain(data);
		Assert.Equal("ようこそ！戦い方を覚えよう。", Said());
		// no boss bar before a boss comes
		Assert.False(TestGame.Find("HomeScene/Battle/BossHP").activeSelf);
		// closed gates: the shop, the character shop before its step, the special attack
		TestGame.Tap("Footer/bt_shop");
		TestGame.Tap("Footer/bt_home");
		Assert.Null(Host.Find("ShopCanvas") ?? Host.Find("CharaShopCanvas"));
		Mes(5);
		Assert.Equal(5, TutorialController.progress);
		Host.Hold(TestGame.Find("SPAttack"), 0.5f);
		Assert.Equal(5, TutorialController.progress);
		// the first enemy comes; taps beat it
		Host.Hold(TestGame.Find("Tap"), 3);
		Assert.Equal(6, TutorialController.progress);
		Mes(3);
		Step("Footer/bt_home", 10);
		Step("Btn_AutoProd_0", 11);
		Step("CharaPopup/AnimRoot/bt_buy", 12);
		Assert.Equal(1, App.charaNum[2]);
		Mes(1);
		Assert.Null(Host.Find("CharaPopup"));
		// the shop scrolls to the next button; the two kills pay the tutorial's purchases
		Transform shop = TestGame.Find("CharaShopController").transform;
		Assert.True(Host.RunUntil(() => Math.Abs(shop.localPosition.y - 240) <= 1, 3));
		Step("Btn_Tap", 14);
		Step("CharaPopup/AnimRoot/bt_buy", 15);
		Assert.Equal(2, App.charaNum[1]);
		Mes(1);
		Assert.True(Host.RunUntil(() => Math.Abs(shop.localPosition.y - 422) <= 1, 3));
		Step("Btn_HP", 17);
		Step("CharaPopup/AnimRoot/bt_buy", 18);
		Assert.Equal(2, App.charaNum[0]);
		// the shop cannot be closed during the tutorial; the step closes it and sends the enemies
		TestGame.Tap("CharaShopCanvas/bt_close");
		Assert.NotNull(Host.Find("CharaShopCanvas"));
		Mes(1);
		Assert.Null(Host.Find("CharaShopCanvas"));
		Host.Run(1);
		Assert.Equal(20, TutorialController.progress);
		Mes(1);
		Assert.Equal("必殺技ボタンを押そう！", Said());
		Host.Hold(TestGame.Find("SPAttack"), 0.3f);
		Assert.True(Host.RunUntil(() => App.isTutorial[(int)TUTORIAL_GROUP.FIRST], 3));
		Assert.False(TestGame.Find("TutorialController/Mes").activeSelf);
		// the tutorial's kills clear the floor, one win
		Assert.True(Host.RunUntil(() => Host.Find("NextStagePopup") != null, 3));
		Assert.Equal(1, App.winCnt);
		TestGame.Tap("NextStagePopup/Buttons/bt_next");
		TestGame.Tap("StoryModeScene/bt_skip");
		Host.Run(2);
		// each footer screen explains itself once (the shop's with the wall open: 5 ashigaru bought)
		PlayerPrefs.SetInt("unlock_use_chara_buy", 1);
		TestGame.Tap("Footer/bt_shop");
		Assert.NotNull(Host.Find("ShopCanvas"));
		Assert.Equal("ショップでは道具を買えるよ。", Said());
		Mes(1);
		Assert.True(App.isTutorial[(int)TUTORIAL_GROUP.SHOP]);
		Assert.False(TestGame.Find("TutorialController/Mes").activeSelf);
		TestGame.Tap("ShopCanvas/bt_close");
		TestGame.Tap("Footer/bt_history");
		Assert.Equal("ヒストリーでは見た物語を読み返せるよ。", Said());
		Mes(1);
		TestGame.Tap("HistoryCanvas/bt_close");
		TestGame.Tap("Footer/bt_share");
		Assert.Equal("シェアで画面を友達に送ろう。", Said());
		Mes(1);
		Assert.True(App.isTutorial[(int)TUTORIAL_GROUP.HISTORY] && App.isTutorial[(int)TUTORIAL_GROUP.SHARE]);
		// a restart keeps it done
		TestGame.Fresh();
		TestGame.ToMain(data);
		Assert.True(App.isTutorial[(int)TUTORIAL_GROUP.FIRST] && App.isTutorial[(int)TUTORIAL_GROUP.SHARE]);
		Assert.False(TestGame.Find("TutorialController/Mes").activeSelf);
	}

	static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	static TextMesh Dialog() { return TestGame.Find("DialogManager/Dialog/Message").GetComponent<TextMesh>(); }

	// away and back, the last resume at this server time (0: none this run); the gold made meanwhile
	static double Away(long last)
	{
		double prod = App.prod;
		Host.Pause(true);
		App.resumeTimer = last;
		Host.Pause(false);
		Host.Run(0.5f);
		return App.prod - prod;
	}

	[Fact]
	public void J31_PauseSchedulesTheReminderAndResumeCancelsItCutsTheCooldownAndPaysOfflineGold()
	{
		BattleTests.Play(3);
		var before = new System.Collections.Generic.List<int>(LocalNotification.scheduled.Keys);
		Host.Pause(true);
		int id = System.Linq.Enumerable.Single(LocalNotification.scheduled.Keys, k => !before.Contains(k));
		Assert.Equal("幕末シュート: 仲間が両を稼いで待っています！ (after 60, every 60)", LocalNotification.scheduled[id]);
		// two hours away
		App.resumeTimer = Now() - 7200;
		App.spAttackTimer = 600;
		double prod = App.prod;
		// a paused app runs no frames
		Host.Run(1);
		Assert.Equal(600, App.spAttackTimer);
		Host.Pause(false);
		Host.Run(0.5f);
		Assert.False(LocalNotification.scheduled.ContainsKey(id));
		Assert.Equal(0, App.spAttackTimer);
		double one = Calc.GetEnemyGold(3);
		Assert.InRange(App.prod - prod, one * 120 * 0.85, one * 120 * 1.15);
		Assert.StartsWith("留守の間に", Dialog().text);
		Assert.True(Dialog().gameObject.activeInHierarchy);
	}

	[Fact]
	public void BackGroundManager_OfflineGoldNeedsAnEarlierResumeAndTheStartTime()
	{
		BattleTests.Play(3);
		App.spAttackTimer = 600;
		// the first resume of a run has nothing to measure from
		Assert.Equal(0, Away(0));
		Assert.InRange(App.spAttackTimer, 599, 600);
		// under the start time: the cooldown is cut, no gold
		Assert.Equal(0, Away(Now() - 30));
		Assert.InRange(App.spAttackTimer, 568, 571);
		Assert.False(Dialog().gameObject.activeInHierarchy);
	}
}
