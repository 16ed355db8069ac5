using System;
using UnityEngine;
using VelriNex;
using Xunit;

// Calc and the App helpers, on the tables the server stand-in serves (in_game_const.txt, tableFloor.txt, jp.txt)
public class CalcTests
{
	// the constants are floats
	static void Near(double expected, double actual)
	{
		Assert.True(Math.Abs(expected - actual) <= 1e-5 * Math.Abs(expected), expected + " != " + actual);
	}

	[Fact]
	public void J07_DamageCostsAndPlayerHpFollowTheConstants()
	{
		TestGame.Boot();
		Near(2 * Math.Pow(1.1, 2) + 1, Calc.GetTapDamage(2));
		Near(Calc.GetTapDamage(3), Calc.GetCharaDamage(1, 3, 0));
		Near(10 * 1.1 + 50, Calc.GetPlayerHP(1));
		Near(Calc.GetPlayerHP(4), Calc.GetCharaDamage(0, 4, 0));
		Near(5 * (Math.Pow(1.1, 3) - 1), Calc.GetCharaDamage(5, 3, 5));
		// main_cost_nN up to main_cost_max (10), then growth from the last
		Near(20, Calc.CostMainChara(3));
		Near(260 * Math.Pow(1.15, 2), Calc.CostMainChara(12));
		Near(Calc.CostMainChara(12), Calc.CostChara(0, 12, 1));
		Near(10 * Math.Pow(1.2, 2), Calc.CostChara(10, 3, 0));
		Near(100 * Math.Pow(1.15, 2), Calc.CostChara(100, 3, 5));
	}

	[Fact]
	public void EnemyHpHasTwoSectionsBossLevelsAndBossMultipliers()
	{
		TestGame.Boot();
		App.num["enemy_hp_r_a"] = App.num["enemy_hp_r_b"] = 0;
		// section 1 (floor <= 100): 10 * 1.25^(floor+1); from special_boss_floor 50 on, special_boss_level 3 more steps
		Near(10 * Math.Pow(1.25, 6), Calc.GetEnemyHP(5));
		Near(10 * Math.Pow(1.25, 50), Calc.GetEnemyHP(49));
		Near(10 * Math.Pow(1.25, 55), Calc.GetEnemyHP(51));
		// section 2 (past floor 100): 10 * 1.28^101 * 1.2^(steps past 101)
		Near(10 * Math.Pow(1.28, 101) * Math.Pow(1.2, 4), Calc.GetEnemyHP(101));
		// every 10th floor: x3 where floor % 20 == 10, x4 where it is 0
		Near(10 * Math.Pow(1.25, 11) * 3, Calc.GetEnemyHP(10));
		Near(10 * Math.Pow(1.25, 21) * 4, Calc.GetEnemyHP(20));
		Near(10 * Math.Pow(1.25, 104) * 4, Calc.GetEnemyHP(100));
		// gold: HP * (8 + 0.1 * steps), steps capped at the border; x2 every 10th floor
		Near(Calc.GetEnemyHP(5) * 8.6, Calc.GetEnemyGold(5));
		Near(Calc.GetEnemyHP(10) * 9.1 * 2, Calc.GetEnemyGold(10));
		Near(Calc.GetEnemyHP(101) * 18.1, Calc.GetEnemyGold(101));
	}

	[Fact]
	public void J08_RepLangEvolutionProductionAndFloorData()
	{
		TestGame.Boot();
		User.chip = 7;
		App.prod = 42;
		Assert.Equal("a" + Environment.NewLine + "b,7 jp 42", App.Rep("a%newline%b%comma%%chip% %LANGUAGE% %prod%"));
		Assert.Equal("", App.GetLang("no_such_key"));
		Assert.True(TestGame.Logged("Failed Get Lang:no_such_key"));

		App.charaNum = new[] { 49, 50, 100, 100 };
		Assert.Equal("", App.JudgeCharaEvo(0));
		Assert.Equal("v1_", App.JudgeCharaEvo(1));
		Assert.Equal("v2_", App.JudgeCharaEvo(2));
		Assert.Equal("", App.JudgeCharaEvo(3));
		Assert.Equal("", App.JudgeCharaEvo(4));

		App.prod = App.ruikeiProd = App.highProd = 0;
		App.AddProd(100);
		App.SubProd(-30);
		App.AddProd(10);
		Assert.Equal(100, App.highProd);
		App.SubProd(-500);
		Assert.Equal(0, App.prod);
		Assert.Equal(110, App.ruikeiProd);

		// tableFloor.txt row 10: bg 2, enemy 7, norma 1, damage 0.15, appear 0.5
		App.num["enemy_hp_r_a"] = App.num["enemy_hp_r_b"] = 0;
		App.charaSpeed = new double[] { 61 };
		App.stage = 10;
		App.floor = 10;
		App.enemyEncountCnt = 0;
		App.LoadFloorData();
		Assert.Equal(new[] { 7 }, App.enemyIDs);
		Assert.Equal(2, App.backgroundID);
		Assert.Equal(1, App.norma);
		Assert.Equal(0.15f, App.enemyDamage);
		Assert.Equal(0.5f, App.enemyAppearMax);
		Near(Calc.GetEnemyHP(10), App.EnemyMAXHP);
		Near(Calc.GetEnemyGold(10), App.enemyGold);
		Assert.Equal(61, App.playerHP);
		Assert.Equal(1, App.enemyEncountCnt);
		App.floor = App.stage = 1;
		App.isStageStartAnim = false;
	}
}
