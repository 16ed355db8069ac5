using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

// J24 title, J25 battle; the rules of EnemyView (damage, clear, game over) and FightBoss's toggle.
public class BattleTests
{
	// a played game (tutorial done) that starts on this floor
	public static EnemyView Play(long floor, string data = null)
	{
		TestGame.Fresh();
		for (int i = 0; i < App.isTutorial.Length; i++) App.isTutorial[i] = true;
		App.floor = App.stopFloor = floor;
		App.stage = (int)floor;
		TestGame.ToMain(data);
		return TestGame.Find("EnemyController").GetComponent<EnemyView>();
	}

	static string Text(string path) { return TestGame.Find(path).GetComponent<Text>().text; }

	static void Hold(string path, float s) { Host.Hold(TestGame.Find(path), s); }

	[Fact]
	public void J24_TitleWaitsForTheServerShowsTheTapSignAndLoadsMain()
	{
		TestGame.Boot();
		// the title again, before the server is in
		ServerManager.instance.isServerInited = false;
		App.isInit = false;
		Host.LoadScene("Title");
		Host.Run(1);
		Image tap = TestGame.Find("TitleView/Tap").GetComponent<Image>();
		SpriteRenderer cover = TestGame.Find("TitleScreen").GetComponent<SpriteRenderer>();
		Assert.False(tap.enabled);
		Assert.Equal(1f, cover.color.a);
		ServerManager.instance.isServerInited = App.isInit = true;
		Host.Run(1);
		Assert.True(tap.enabled);
		Assert.InRange(cover.color.a, 0.01f, 0.99f);
		Host.Run(1.5f);
		Assert.True(cover == null);
		TestGame.Tap("Bt_Bg");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Main" && UserDataManager.instance != null, 10));
	}

	[Fact]
	public void J25_HeldTapsClearTheFloorAndNextGoesUpWithItsStory()
	{
		EnemyView ev = Play(1);
		Assert.True(Host.RunUntil(() => ev.enemyObjs.Any(e => e != null), 3));
		Host.Point(TestGame.Find("Tap"));
		Host.Press();
		Assert.True(Host.RunUntil(() => App.isNextStageAnim, 30));
		Host.Release();
		Assert.Equal(1, App.winCnt);
		Assert.True(App.prod > 0);
		TestGame.Tap("NextStagePopup/Buttons/bt_next");
		Assert.Null(Host.Find("NextStagePopup"));
		Assert.Equal(2, App.floor);
		// the next floor's row (2F) brings story 1; the next floor waits for it
		Assert.True(App.isStoryModeAnim);
		Assert.Equal("黒船が来た。町は大騒ぎだ。", TestGame.Find("StoryModeScene/bg_story_mes/Text").GetComponent<TextMesh>().text);
		Host.Run(2);
		Assert.True(App.isStageStartAnim);
		TestGame.Tap("StoryModeScene/bt_skip");
		Assert.True(Host.RunUntil(() => ev.enemyObjs.Any(e => e != null), 5));
		Assert.Equal("クリアまで:0/5", Text("HomeScene/Battle/Norma"));
	}

	[Fact]
	public void EnemyView_ProductionTapsTargetChangeAndSPAttackDamageTheEnemies()
	{
		EnemyView ev = Play(15);
		App.enemySpeed = 0;
		Assert.True(Host.RunUntil(() => ev.enemyObjs.Count(e => e != null) == 3, 8));
		// the nearest is the target; the production hurts it alone
		int aim = ev.aimID;
		Assert.Equal(ev.enemyObjs.Where(e => e != null).Min(e => e.transform.position.z), ev.enemyObjs[aim].transform.position.z);
		App.charaNum[2] = 1;
		App.charaSpeed[2] = 1;
		App.isUpdatedCharaSpeed = false;
		Host.Run(0.5f);
		Assert.True(App.prodSpeed > 0);
		Assert.True(ev.enemyStatusList[aim].hp < ev.enemyStatusList[aim].hpMAX);
		Assert.All(ev.enemyStatusList.Where((s, i) => i != aim && ev.enemyObjs[i] != null), s => Assert.Equal(s.hpMAX, s.hp));
		App.charaNum[2] = 0;
		App.isUpdatedCharaSpeed = false;
		// holding an enemy makes it the target; TargetChange goes on to the next one
		int other = Enumerable.Range(0, 10).First(i => i != aim && ev.enemyObjs[i] != null);
		Hold("EnemyController/Enemy_" + other, 0.4f);
		Assert.Equal(other, ev.aimID);
		Hold("TargetChange", 0.22f);
		Assert.NotEqual(other, ev.aimID);
		Hold("EnemyController/Enemy_" + other, 0.4f);
		// taps hurt the target by the tap damage
		float hp = ev.enemyStatusList[other].hp;
		int taps = App.tapCnt;
		Hold("Tap", 0.3f);
		Assert.True(App.tapCnt > taps);
		Assert.Equal(hp - (App.tapCnt - taps) * (float)App.charaSpeed[1], ev.enemyStatusList[other].hp, 3);
		// a chosen target that dies is let go at once, not hit again while it falls
		ev.enemyStatusList[other].hp = 0.5f;
		Host.Point(TestGame.Find("Tap"));
		Host.Press();
		Assert.True(Host.RunUntil(() => ev.enemyStatusList[other].animStatus == EnemyView.ANIM_STATUS.DESTROY, 1));
		Assert.NotEqual(other, ev.aimID);
		Host.Release();
		// the special attack waits for its cooldown, then hits every enemy
		App.spAttackTimer = 5;
		Hold("SPAttack", 0.3f);
		Assert.True(App.spAttackTimer < 5);
		App.spAttackTimer = 0;
		Host.Run(0.1f);
		GameObject[] objs = ev.enemyObjs.ToArray();
		float[] before = ev.enemyStatusList.Select(s => s.hp).ToArray();
		Hold("SPAttack", 0.22f);
		Assert.InRange(App.spAttackTimer, 599, 600);
		for (int i = 0; i < 10; i++)
			if (objs[i] != null && objs[i] == ev.enemyObjs[i])
				Assert.Equal(before[i] - (ev.enemyStatusList[i].hpMAX * 0.3f + 10), ev.enemyStatusList[i].hp, 3);
	}

	[Fact]
	public void EnemyView_TheBossHurtsThePlayerToGameOverAndThePopupBacksAFloorOrContinuesForChips()
	{
		EnemyView ev = Play(10);
		Assert.True(Host.RunUntil(() => ev.enemyObjs.Any(e => e != null), 3));
		// one boss, at the line at once, with the boss bar
		Assert.Equal("BOSS!!", Text("HomeScene/Battle/Norma"));
		Assert.True(TestGame.Find("HomeScene/Battle/BossHP").activeInHierarchy);
		Assert.False(ev.enemyObjs[0].transform.Find("Canvas/HPBar").gameObject.activeSelf);
		Host.Run(1);
		Assert.True(App.playerHP < App.charaSpeed[0]);
		Assert.True(TestGame.Find("HomeScene/Warning").activeSelf);
		App.playerHP = 1;
		Assert.True(Host.RunUntil(() => Host.Find("GameOverPopup") != null, 3));
		Assert.Equal(1, App.loseCnt);
		// back a floor
		TestGame.Tap("GameOverPopup/Buttons/bt_next");
		Assert.Null(Host.Find("GameOverPopup"));
		Assert.Equal(9, App.floor);
		Assert.True(App.isNegativeFeedBack);
		// continue: the chips go to the server, the floor stays, the HP is full again
		int chips = User.chip;
		App.playerHP = 0.01;
		Assert.True(Host.RunUntil(() => Host.Find("GameOverPopup") != null, 20));
		TestGame.Tap("GameOverPopup/Continue/bt_continue");
		Assert.True(Host.RunUntil(() => Host.Find("GameOverPopup") == null, 3));
		Assert.Equal(chips - 10, User.chip);
		Assert.Equal(9, App.floor);
		Assert.InRange(App.playerHP, App.charaSpeed[0] - 5, App.charaSpeed[0]);
		// too few chips: the shortage dialog, the popup stays
		App.playerHP = 0.01;
		Assert.True(Host.RunUntil(() => Host.Find("GameOverPopup") != null, 20));
		User.chip = 4;
		TestGame.Tap("GameOverPopup/Continue/bt_continue");
		Assert.Equal("チップが6枚足りません。", TestGame.Find("DialogManager/Dialog/Message").GetComponent<TextMesh>().text);
		Assert.NotNull(Host.Find("GameOverPopup"));
	}

	[Fact]
	public void FightBoss_TogglesBetweenTheFloorBelowAndTheTopFloor()
	{
		Play(4);
		Host.Run(0.5f);
		Button bt = TestGame.Find("HomeScene/FightBoss").GetComponent<Button>();
		Assert.True(bt.interactable);
		Assert.Equal("前の階で稼ぐ", Text("HomeScene/FightBoss/fight_boss_text"));
		TestGame.Tap("HomeScene/FightBoss");
		Assert.Equal(3, App.floor);
		Assert.True(App.isNegativeFeedBack);
		// hidden while the stage starts
		Assert.False(bt.interactable);
		Host.Run(2);
		Assert.Equal("ボスに挑む", Text("HomeScene/FightBoss/fight_boss_text"));
		// a clear below does not go up
		Hold("Tap", 12);
		TestGame.Tap("NextStagePopup/Buttons/bt_next");
		Assert.Equal(3, App.floor);
		Host.Run(2);
		TestGame.Tap("HomeScene/FightBoss");
		Assert.Equal(4, App.floor);
		Assert.False(App.isNegativeFeedBack);
		// no way down from the first floor of a ten
		Play(11);
		Host.Run(0.5f);
		Assert.False(TestGame.Find("HomeScene/FightBoss").GetComponent<Button>().interactable);
	}

	// the table's last floor is 100F; past it the floors loop from the table's first row
	[Fact]
	public void Floors_LoopPastTheTablesLastFloor()
	{
		EnemyView ev = Play(100);
		Host.Run(0.5f);
		TestGame.Tap("HomeScene/FightBoss");
		Assert.Equal(new[] { 99, 0 }, new[] { App.stage, App.loopcnt });
		Host.Run(2);
		TestGame.Tap("HomeScene/FightBoss");
		Assert.Equal(new[] { 100, 0 }, new[] { App.stage, App.loopcnt });
		// the boss beaten, the next floor is the next loop's first
		Assert.True(Host.RunUntil(() => !App.isStageStartAnim && ev.enemyObjs.Any(e => e != null), 5));
		App.charaSpeed[1] = App.playerHP = App.charaSpeed[0] = 1e15;
		Hold("Tap", 0.5f);
		Assert.True(Host.RunUntil(() => Host.Find("NextStagePopup") != null, 5));
		TestGame.Tap("NextStagePopup/Buttons/bt_next");
		Assert.Equal(101, App.floor);
		Assert.Equal(new[] { 1, 1 }, new[] { App.stage, App.loopcnt });
		Assert.True(Host.RunUntil(() => ev.enemyObjs.Any(e => e != null), 5));
	}
}
