/*
 * Tests the character shop and item shop purchases and the InputManager rules behind them: the
 * production and chip cost checks and the parsing of item results. Play puts a fresh game in Main
 * with every tutorial done and no popup flags or production. Each test sets App fields such as
 * prod, or User.chip, directly, taps UI paths, and asserts on App state, UI components and log
 * lines. xUnit disposes the test class instance after each test, so Dispose puts back the tutorial
 * flags, boost and first skill that later tests expect. GetResultItem is private, so its test
 * reaches it through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

// J26 character shop, J27 item shop, and the rules they rest on: InputManager's two CostChecks and GetResultItem.
public class ShopTests : IDisposable
{
	// A new game in Main past the first-run tutorial, no popup flags up, no production.
	internal static void Play()
	{
		TestGame.Fresh();
		// Every tutorial flag is set before ToMain, so no tutorial step blocks the screens tapped
		// below.
		for (int i = 0; i < App.isTutorial.Length; i++) App.isTutorial[i] = true;
		TestGame.ToMain();
		App.isNextStageAnim = App.isGameOverAnim = App.isRetryStageAnim = App.isStoryModeAnim = false;
		App.prod = App.boostTimer = 0;
	}

	// later tests expect a new game: in the tutorial, no boost, the first skill
	public void Dispose()
	{
		Array.Clear(App.isTutorial, 0, App.isTutorial.Length);
		App.boostTimer = 0;
		App.spAttackID = 1;
	}

	/// <summary>
	/// Fails the test through TestGame.Find if the path has no object, before the component is
	/// read.
	/// </summary>
	public static T Get<T>(string path) where T : Component { return TestGame.Find(path).GetComponent<T>(); }

	const string Chara = "CharaShopCanvas/CharaShopController/", Items = "ShopCanvas/ShopContents/";

	[Fact]
	public void J26_CharaShopBuysLevelsUpUnlocksNextAndCloses()
	{
		Play();
		App.cntLookedStory[2] = 1;
		TestGame.Tap("Footer/bt_home");
		string c0 = Chara + "Group_Chara/Btn_AutoProd_0", c1 = Chara + "Group_Chara/Btn_AutoProd_1", c2 = Chara + "Group_Chara/Btn_AutoProd_2";
		// Before buying, the first character button shows its icon, the second is half transparent
		// and the third's button is disabled; only the first boss button can be pressed.
		Assert.Equal("Lv.1", Get<Text>(Chara + "Btn_HP/Text").text);
		Assert.Equal("icon/chara_icon02.png", Get<Image>(c0).sprite.name);
		Assert.Equal(0.5f, Get<Image>(c1).color.a);
		Assert.False(Get<Button>(c2).enabled);
		Assert.True(Get<Button>(Chara + "Group_Enemy/Btn_Boss_1").interactable);
		Assert.False(Get<Button>(Chara + "Group_Enemy/Btn_Boss_2").interactable);

		TestGame.Tap(c0);
		Assert.Contains("足軽", Get<TextMesh>("CharaPopup/AnimRoot/Mes").text);
		// The popup's arrows switch the shown mode between walk and atk.
		TestGame.Tap("CharaPopup/AnimRoot/bt_popup_allowR");
		Assert.Equal("atk", App.selectPopupCharaMode);
		TestGame.Tap("CharaPopup/AnimRoot/bt_popup_allowL");
		Assert.Equal("walk", App.selectPopupCharaMode);
		App.prod = 100;
		TestGame.Tap("CharaPopup/AnimRoot/bt_buy");
		// Buying sets character 2 to level 1, unlocks character 3 at 0 and leaves character 4
		// locked at -1.
		Assert.Equal(new[] { 1, 0, -1 }, new[] { App.charaNum[2], App.charaNum[3], App.charaNum[4] });
		// the unlocked one has bought nothing yet: no speed (not the formula's level -1)
		Assert.Equal(0, App.charaSpeed[3]);
		// The price is Calc.CostChara(10, 0, 2), taken from 100; the comparison is to six decimal
		// places because prod is a double.
		Assert.Equal(100 - Calc.CostChara(10, 0, 2), App.prod, 6);
		Assert.Equal(Calc.GetCharaDamage(2, 1, 10), App.charaSpeed[2]);
		// With only this character hired, the total production speed equals its own speed.
		Assert.Equal(App.charaSpeed[2], App.prodSpeed);
		Assert.Equal("Lv.1", Get<Text>(c0 + "/Text").text);
		Assert.Equal(1f, Get<Image>(c1).color.a);
		Assert.True(Get<Button>(c2).enabled);
		TestGame.Tap("CharaPopup/AnimRoot/bt_close");
		Assert.Null(Host.Find("CharaPopup"));

		TestGame.Tap(Chara + "Group_Enemy/Btn_Boss_1");
		Assert.StartsWith("黒船", Get<TextMesh>("BossPopup/AnimRoot/Mes").text);
		TestGame.Tap("BossPopup/AnimRoot/bt_close");
		Assert.Null(Host.Find("BossPopup"));
		TestGame.Tap("CharaShopCanvas/bt_close");
		Assert.Null(Host.Find("CharaShopCanvas"));
	}

	// production is rounded up and the cost down; a locked character has no buy button
	[Fact]
	public void CharaCostCheck_ShortLockedAndRounding()
	{
		Play();
		TestGame.Tap("Footer/bt_home");
		TestGame.Tap(Chara + "Group_Chara/Btn_AutoProd_1");
		// The second character stays locked until the first is hired, and its popup's buy collider
		// is disabled.
		Assert.Contains("足軽を雇うと解放されます", Get<TextMesh>("CharaPopup/AnimRoot/Mes").text);
		Assert.False(Get<BoxCollider2D>("CharaPopup/AnimRoot/bt_buy").enabled);
		TestGame.Tap("CharaPopup/AnimRoot/bt_close");

		TestGame.Tap(Chara + "Group_Chara/Btn_AutoProd_0");
		// With 7 production the purchase fails and changes nothing; 7.01 rounds up and succeeds,
		// spending all of it, so prod ends at 0.
		App.prod = 7;
		TestGame.Tap("CharaPopup/AnimRoot/bt_buy");
		Assert.Equal(0, App.charaNum[2]);
		Assert.Equal(7, App.prod);
		Assert.NotNull(Host.Find("CharaPopup"));
		App.prod = 7.01;
		TestGame.Tap("CharaPopup/AnimRoot/bt_buy");
		Assert.Equal(1, App.charaNum[2]);
		Assert.Equal(0, App.prod);
	}

	[Fact]
	public void J27_ItemShopBuysWithProductionAndUnlocksNextSkill()
	{
		Play();
		TestGame.Tap("Footer/bt_shop");
		// At the start only the first item can be bought; the second shows its lock and the third
		// is not interactable.
		Assert.True(Get<Button>(Items + "item_0").interactable);
		Assert.Equal(1f, Get<Image>(Items + "item_1/lock").color.a);
		Assert.False(Get<Button>(Items + "item_2").interactable);

		TestGame.Tap(Items + "item_0");
		Assert.StartsWith("必殺技:二段斬り", Get<TextMesh>("ItemPopup/AnimRoot/ItemPopupMes").text);
		// 999 is one short of the 1000 price, so nothing is bought and the popup stays open.
		App.prod = 999;
		TestGame.Tap("ItemPopup/AnimRoot/bt_buy");
		Assert.Equal(0, App.itemNum[1]);
		Assert.NotNull(Host.Find("ItemPopup"));
		App.prod = 1000;
		TestGame.Tap("ItemPopup/AnimRoot/bt_buy");
		Assert.Null(Host.Find("ItemPopup"));
		Assert.Equal(0, App.prod);
		// The purchase moves the special attack to skill 2 with a max of 600, and the first five
		// itemNum entries become 1, 1, 0, -1, -2, which lifts item_1's lock and makes item_2
		// interactable.
		Assert.Equal(2, App.spAttackID);
		Assert.Equal(600, App.spAttackMax);
		Assert.Equal(new[] { 1, 1, 0, -1, -2 }, App.itemNum.Take(5));
		Assert.Equal(0f, Get<Image>(Items + "item_1/lock").color.a);
		Assert.True(Get<Button>(Items + "item_2").interactable);

		App.charaNum[2] = 1;
		App.prod = 500;
		// item_5, bought with 500 production, takes character 2 from level 1 to 11.
		TestGame.Tap(Items + "item_5");
		TestGame.Tap("ItemPopup/AnimRoot/bt_buy");
		Assert.Equal(11, App.charaNum[2]);
		// the levels count at once, as a popup purchase's do
		Assert.Equal(Calc.GetCharaDamage(2, 11, 10), App.charaSpeed[2]);
		// The purchase recomputes charaSpeed at once, while prodSpeed catches up on the next
		// frame.
		Host.Frame();
		Assert.Equal(App.charaSpeed[2], App.prodSpeed);
		TestGame.Tap("ShopCanvas/bt_close");
		Assert.Null(Host.Find("ShopCanvas"));
	}

	// chips: short buys nothing and calls no one; bought, the server takes them first; a failed call applies nothing
	[Fact]
	public void ItemChipCostCheck_BoostPopupAndServerFailure()
	{
		Play();
		TestGame.Tap("Footer/bt_shop");
		App.spAttackTimer = 100;
		// With 4 chips the item is short: no buy request is logged and the special attack cooldown
		// keeps running.
		TestGame.Tap(Items + "item_4");
		User.chip = 4;
		TestGame.Tap("ItemPopup/AnimRoot/bt_buy");
		Assert.False(TestGame.Logged("actionType:buy"));
		Assert.True(App.spAttackTimer > 90);
		User.chip = 30;
		// With 30 chips the server call succeeds, then the cooldown is cleared and 5 chips are
		// spent, leaving 25.
		TestGame.Tap("ItemPopup/AnimRoot/bt_buy");
		Assert.True(Host.RunUntil(() => Host.Find("ItemPopup") == null, 5));
		Assert.Equal(0, App.spAttackTimer);
		Assert.Equal(25, User.chip);

		TestGame.Tap(Items + "item_9");
		// item_9 offers several buy buttons; the first costs 10 chips, leaving 15, and starts a
		// speed-2 boost of about 300 seconds.
		Assert.NotNull(Host.Find("ItemPopup/AnimRoot/bt_buy_3"));
		TestGame.Tap("ItemPopup/AnimRoot/bt_buy_1");
		Assert.True(Host.RunUntil(() => Host.Find("ItemPopup") == null, 5));
		Assert.Equal(15, User.chip);
		Assert.Equal(2, App.prodBoostSpeed);
		Assert.InRange(App.boostTimer, 290, 300);
		// While the boost runs, the item_9 button is disabled and the boost row is 100 high.
		Assert.False(Get<Button>(Items + "item_9").interactable);
		Assert.Equal(100, Get<LayoutElement>(Items + "BoostRow").minHeight);

		string api = Server.AMS_CHIP_API;
		// Changing the chip API address makes the server call fail; the finally block restores it
		// so later tests reach the server.
		Server.AMS_CHIP_API += "-gone";
		try
		{
			App.spAttackTimer = 100;
			TestGame.Tap(Items + "item_4");
			TestGame.Tap("ItemPopup/AnimRoot/bt_buy");
			Host.Run(1);
		}
		finally { Server.AMS_CHIP_API = api; }
		// After the failed call the cooldown is not cleared and the popup stays open.
		Assert.True(App.spAttackTimer > 90);
		Assert.NotNull(Host.Find("ItemPopup"));
	}

	[Fact]
	public void ItemShop_WallIabReviewButtonsFollowSettings()
	{
		Play();
		TestGame.Tap("Footer/bt_shop");
		// With the default settings there is no Free button and the Sale button shows; each shop
		// popup opens and closes by its close button.
		Assert.Null(Host.Find(Items + "Free"));
		Assert.True(TestGame.Find(Items + "Sale").activeSelf);
		TestGame.Tap(Items + "Review");
		TestGame.Tap("ReviewPopup/AnimRoot/bt_close");
		TestGame.Tap(Items + "ShareBoost");
		TestGame.Tap("ShareBoostPopup/AnimRoot/bt_close");
		TestGame.Tap(Items + "Sale");
		TestGame.Tap("IABPopup/AnimRoot/bt_close");
		Assert.Null(Host.Find("IABPopup"));
		TestGame.Tap("ShopCanvas/bt_close");

		// Changed settings apply when the shop opens again: with purchases and review turned off
		// and the wall unlocked, FreeNoah shows while Sale and Review hide.
		Server.bind["admode_iab"] = "0";
		Server.bind["is_review_or_mailto"] = "0";
		PlayerPrefs.SetInt("unlock_use_chara_buy", 1);
		TestGame.Tap("Footer/bt_shop");
		Assert.Null(Host.Find(Items + "Free"));
		Assert.True(TestGame.Find(Items + "FreeNoah").activeSelf);
		Assert.False(TestGame.Find(Items + "Sale").activeSelf);
		Assert.False(TestGame.Find(Items + "Review").activeSelf);
		// locked again, the wall's button hides; unlocked, it is back
		PlayerPrefs.SetInt("unlock_use_chara_buy", 0);
		// The next frame picks up the changed unlock flag, disabling the FreeNoah button and then
		// enabling it again.
		Host.Frame();
		Assert.False(Get<Button>(Items + "FreeNoah").enabled);
		PlayerPrefs.SetInt("unlock_use_chara_buy", 1);
		Host.Frame();
		TestGame.Tap(Items + "FreeNoah");
		Assert.NotNull(Host.Find("FreePopup"));
	}

	[Fact]
	public void GetResultItem_KeyValueAndKeyIdPlusN()
	{
		TestGame.Boot();
		// GetResultItem is private, so it is found by reflection and called on a new InputManager
		// with one result string.
		var im = new GameObject("im").AddComponent<InputManager>();
		MethodInfo m = typeof(InputManager).GetMethod("GetResultItem", BindingFlags.NonPublic | BindingFlags.Instance);
		Action<string> get = s => m.Invoke(im, new object[] { s });
		// New arrays keep values from earlier tests out of the counts checked below.
		App.charaNum = new int[6];
		App.charaSpeed = new double[6];
		App.itemNum = new int[11];

		get("charaNum_3+2|boostTimer=45|prodBoostSpeed=3");
		Assert.Equal(2, App.charaNum[3]);
		Assert.Equal(3, App.prodBoostSpeed);
		Assert.Equal(60, App.boostTimer);
		get("boostTimer=45");
		Assert.Equal(45, App.boostTimer);
		get("spAttackID=3");
		// Setting spAttackID to n marks the first n items 1, the next 0 and the one after -1; at
		// 5, all five are 1.
		Assert.Equal(new[] { 1, 1, 1, 0, -1 }, App.itemNum.Take(5));
		get("spAttackID=4");
		Assert.Equal(new[] { 1, 1, 1, 1, 0 }, App.itemNum.Take(5));
		// spAttackTimer=9 clears a running cooldown of 50 to 0 rather than setting it to 9.
		App.spAttackTimer = 50;
		get("spAttackTimer=9");
		Assert.Equal(0, App.spAttackTimer);
		get("spAttackID=5");
		Assert.Equal(new[] { 1, 1, 1, 1, 1 }, App.itemNum.Take(5));
		Assert.Equal(5, App.spAttackID);

		get("gold=5|a=b=c|charaNum_1_2+3|x|charaNum_4=7");
		Assert.Equal(new[] { 0, 0, 0, 2, 0, 0 }, App.charaNum);
	}
}

