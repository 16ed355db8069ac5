/*
 * Checks the history screen, the home HUD and the debug panel on a game started by ShopTests.Play
 * or BattleTests.Play. Story buttons follow App.cntLookedStory, and replaying a story raises its
 * count and returns home; HUD texts and sprites are read after a short run to see how prod, floor,
 * boost and SP timers are formatted; the hit effect, damage numbers and warning lines are driven
 * by holding the tap area; the debug panel is driven by messages sent to the story contents object
 * and by its sliders. Dispose clears every tutorial flag so none leak into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

// J28 history and story, J30 HUD and effects, J32 debug tools.
public class HudTests : IDisposable
{
	/// <summary>
	/// xUnit makes and disposes a new instance for each test, so every flag is back to false after
	/// each one.
	/// </summary>
	public void Dispose() { Array.Clear(App.isTutorial, 0, App.isTutorial.Length); }

	static T Get<T>(string path) where T : Component { return ShopTests.Get<T>(path); }

	/// <summary>
	/// Both prefixes end in '/' so child names are appended directly; the panel's own path is Panel
	/// with the slash trimmed.
	/// </summary>
	const string Stories = "HistoryCanvas/StoryContents/", Panel = "HistoryCanvas/DebugTool/";

	[Fact]
	public void J28_HistoryReplaysSeenStoriesPageBySkipAndBackHome()
	{
		ShopTests.Play();
		App.cntLookedStory[1] = 1;
		App.cntLookedStory[2] = 0;
		App.tapCnt = 7;
		TestGame.Tap("Footer/bt_history");
		Assert.True(Get<Button>(Stories + "bt_story_1").interactable);
		Assert.False(Get<Button>(Stories + "bt_story_2").interactable);
		Assert.Contains("タップ回数:7", Get<Text>("HistoryCanvas/StatusRightText").text);
		App.cntLookedStory[2] = 1;
		App.tapCnt = 8;
		// One frame is enough for the open history to show story 2 as enabled and the new tap
		// count, so both are refreshed while the screen is open, not only when it opens.
		Host.Frame();
		Assert.True(Get<Button>(Stories + "bt_story_2").interactable);
		Assert.Contains("タップ回数:8", Get<Text>("HistoryCanvas/StatusRightText").text);

		TestGame.Tap(Stories + "bt_story_1");
		Assert.Equal("StoryModeScene", App.sceneName);
		TextMesh mes = Get<TextMesh>("StoryModeScene/bg_story_mes/Text");
		Assert.Equal("黒船が来た。町は大騒ぎだ。", mes.text);
		// Each tap on the message box shows the next line; after the last one the count rises from
		// 1 to 2, the story mode ends and the scene returns home.
		TestGame.Tap("StoryModeScene/bg_story_mes");
		Assert.Equal("仲間を集めて塔を登ろう。", mes.text);
		TestGame.Tap("StoryModeScene/bg_story_mes");
		Assert.Equal(2, App.cntLookedStory[1]);
		Assert.False(App.isStoryModeAnim);
		Assert.Equal("HomeScene", App.sceneName);

		TestGame.Tap(Stories + "bt_story_2");
		Assert.Equal("StoryModeScene", App.sceneName);
		// Skipping counts as viewing: story 2 also goes from 1 to 2.
		TestGame.Tap("StoryModeScene/bt_skip");
		Assert.Equal(2, App.cntLookedStory[2]);
		Assert.Equal("HomeScene", App.sceneName);
		TestGame.Tap("HistoryCanvas/bt_close");
		Assert.Null(Host.Find("HistoryCanvas"));
	}

	[Fact]
	public void J30_CountersTimersGaugeStageAndCover()
	{
		ShopTests.Play();
		App.prod = 12345;
		App.floor = 123;
		App.backgroundID = 2;
		App.prodBoostSpeed = 2;
		App.boostTimer = 90;
		App.spAttackTimer = 75;
		Host.Run(0.1f);
		// Worked example: prod 12345 is shown in thousands with three decimals, "12.345K", and the
		// 2x boost adds "x2.0" to the speed text.
		Assert.Equal("金 12.345K", Get<TextMesh>("HomeScene/ProdCounter").text);
		Assert.EndsWith("x2.0", Get<TextMesh>("HomeScene/SpeedCounter").text);
		// After 0.1 s the timers read 89.9 and 74.9 and are shown as whole seconds, 01:29 and
		// 01:14.
		Assert.Equal("ブースト残り時間 01:29", Get<Text>("HomeScene/BoostTimer").text);
		Assert.Equal("01:14", Get<Text>("HomeScene/SPTimer").text);
		// The floor counter is three digit sprites named by their digit; floor 123 gives "1", "2"
		// and "3" for the 100, 10 and 1 places.
		Assert.Equal("123", string.Concat(new[] { "100", "10", "1" }.Select(d => Get<SpriteRenderer>("HomeScene/FloorCounter/" + d).sprite.name)));
		Assert.Equal("Stage02", Get<SpriteRenderer>("HomeScene/StageBG").sprite.name);
		Assert.Equal("Stage2", Get<TextMesh>("HomeScene/StageCounter").text);
		// the boost ends, and its multiplier with it
		App.boostTimer = 0.01f;
		Host.Run(0.1f);
		Assert.Equal("0/秒", Get<TextMesh>("HomeScene/SpeedCounter").text);

		// a full gauge shows the skill's image and flashes
		App.spAttackID = 3;
		App.spAttackTimer = 0;
		Host.Frame();
		SpriteRenderer gage = Get<SpriteRenderer>("HomeScene/SPAttack/Gage");
		Assert.Equal("bt_effect03", gage.sprite.name);
		Assert.True(Get<Button>("HomeScene/SPAttack").interactable);
		// Sampled over ten frames, the gauge alpha must reach both ends of the flash, 1 and 0.2.
		var alphas = new HashSet<float>();
		for (int i = 0; i < 10; i++) { Host.Frame(); alphas.Add(gage.color.a); }
		Assert.Superset(new HashSet<float> { 1f, 0.2f }, alphas);

		Transform cam = GameObject.FindGameObjectWithTag("MainCamera").transform;
		Vector3 home = cam.position;
		CameraUtility.instance.SceneTrans("StoryModeScene");
		Host.Frame();
		Assert.NotEqual(home, cam.position);
		// After SceneTrans the cover sits at the camera's position plus 0.5 on z.
		Assert.Equal(cam.position + new Vector3(0, 0, 0.5f), CoverManager.instance.transform.position);
	}

	[Fact]
	public void J30_HitEffectDamageNumbersAndWarning()
	{
		BattleTests.Play(15);
		Assert.True(Host.RunUntil(() => Host.Find("EnemyController/Enemy_0") != null, 10));
		Host.Point(TestGame.Find("HomeScene/Tap"));
		Host.Press();
		Host.Run(0.3f);
		GameObject hit = TestGame.Find("InputManager/Group_Hit/Hit0");
		Assert.True(hit.activeSelf);
		// Hit0 is active during the press, with its alpha partway through a fade after 0.3 s.
		Assert.InRange(hit.GetComponent<SpriteRenderer>().color.a, 0.2f, 0.9f);
		GameObject dmg = GameObject.FindGameObjectsWithTag("DamageDispNum").First();
		Assert.StartsWith("-", dmg.GetComponent<Text>().text);
		float y = dmg.transform.localPosition.y;
		Host.Release();
		Host.Frame();
		// Once the press ends the damage number keeps rising, and after 1.1 s both it and the hit
		// effect are inactive.
		Assert.True(dmg.transform.localPosition.y > y);
		Host.Run(1.1f);
		Assert.False(hit.activeSelf);
		Assert.False(dmg.activeSelf);

		// enemies at the front raise the warning; its lines scroll left and wrap
		Assert.True(Host.RunUntil(() => TestGame.Find("HomeScene/Warning").activeSelf, 20));
		Transform line = TestGame.Find("HomeScene/Warning/Line1").transform;
		line.position = new Vector3(0, 0, 0);
		Host.Frame();
		Assert.True(line.position.x < 0);
		// From x −319 one frame's move takes the line past the left edge, and it is put back at x
		// 800.
		line.position = new Vector3(-319, 0, 0);
		Host.Frame();
		Assert.Equal(800, line.position.x);
	}

	[Fact]
	public void J32_DebugPanelEditsStateSoundTimeAndPrefs()
	{
		ShopTests.Play();
		TestGame.Tap("Footer/bt_history");
		// Edits are string messages to the StoryContents object; EditFloor 25 sets floor and stage
		// to 25 with loop 0.
		Host.Send(Stories, "EditProd", "100000");
		Assert.Equal(100000, App.prod);
		Host.Send(Stories, "EditFloor", "25");
		Assert.Equal(25, App.floor);
		Assert.Equal(25, App.stage);
		Assert.Equal(0, App.loopcnt);
		// the table's last floor, then the next loop's first
		Host.Send(Stories, "EditFloor", "100");
		Assert.Equal(new[] { 100, 0 }, new[] { App.stage, App.loopcnt });
		Host.Send(Stories, "EditFloor", "101");
		Assert.Equal(new[] { 1, 1 }, new[] { App.stage, App.loopcnt });
		double saved;
		// The edited prod is saved as well, since User.GetData reads 100000 back.
		User.GetData("prod", out saved);
		Assert.Equal(100000, saved);
		Host.Send(Stories, "ToggleDebugMode", "true");
		Assert.True(App.isDebug);
		Host.Send(Stories, "EditVolumeBGM", "0.3");
		Assert.Equal(0.3f, SoundManager.instance.volume.BGM);
		Host.Send(Stories, "EditVolumeSE", "0.4");
		Assert.Equal(0.4f, SoundManager.instance.volume.SE);
		Host.Slide(Panel + "BGM", 0.5f);
		Host.Slide(Panel + "SE", 0.6f);
		Host.Slide(Panel + "TimeScale", 0);
		Host.Frame();
		Assert.Equal(0.5f, SoundManager.instance.volume.BGM);
		Assert.Equal(0.6f, SoundManager.instance.volume.SE);
		// At its lowest position the TimeScale slider gives a time scale of 0.1, not 0.
		Assert.Equal(0.1f, Time.timeScale, 4);

		TestGame.Tap(Panel + "SpeedUp");
		Assert.Equal("SpeedReset", Get<Text>(Panel + "SpeedUp/Text").text);
		// SpeedUp is a toggle: its label turns to SpeedReset and isSpeedUp becomes true.
		Assert.True(Get<ButtonSpeedUp>(Panel + "SpeedUp").isSpeedUp);
		Sprite s = Resources.Load<Sprite>("Image/UI/bt_buy");
		TestGame.Tap(Panel + "MemoryRefresh");
		Assert.NotSame(s, Resources.Load<Sprite>("Image/UI/bt_buy"));
		// The key car is present before PrefsInit and gone after it, so PrefsInit deletes
		// PlayerPrefs keys.
		Assert.True(PlayerPrefs.HasKey("car"));
		TestGame.Tap(Panel + "PrefsInit");
		Assert.False(PlayerPrefs.HasKey("car"));
		TestGame.Tap("HistoryCanvas/bt_close");

		// With is_debug set to "0" in the language table, the panel is hidden the next time the
		// history opens.
		App.UpdateLang("is_debug", "0");
		TestGame.Tap("Footer/bt_history");
		Assert.False(TestGame.Find(Panel.TrimEnd('/')).activeSelf);
	}
}
