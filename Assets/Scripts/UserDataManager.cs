/*
 * Keeps the player's progress in the User store across scenes. Load builds defaults from the
 * character, item and floor tables and, if a save exists, overwrites them from stored keys. It
 * then recomputes character speeds and saves at once. Sav writes every value under a fixed key
 * (arrays as key plus index) and then calls User.Save.
 */
using UnityEngine;
using VelriNex;

// セーブデータの読み込みと保存
public class UserDataManager : MonoBehaviour {

	public static UserDataManager instance = null;

	// キャラ表・アイテム表の初期所持数の列(ボスの行は数値でない)
	public const int START_NUM = 12;
	// フロア表のストーリーIDの列
	public const int S_STORY = 2;

	void Awake () {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		instance = this;
		Load();
	}

	/// <summary>
	/// Saves only when the app goes to the background, not when it returns.
	/// </summary>
	void OnApplicationPause (bool pauseStatus) {
		if (pauseStatus) {
			Sav();
			ReviewManager.instance.CheckPoint_Pause();
		}
	}

	private void Load () {
		Util.Touch(User.confPath);
		User.Load();

		// 新規の値は表から(ボスはキャラの後ろに並ぶ)
		int n = 0;
		int num;
		// Counts the leading character rows whose START_NUM cell is a number and stops at the
		// first that is not; e.g. ten numeric rows followed by a boss row give charaNum a length
		// of 10.
		while (n < App.chara.Length && App.chara[n].Length > START_NUM && int.TryParse(App.chara[n][START_NUM], out num)) {
			n++;
		}
		App.charaNum = new int[n];
		for (int i = 0; i < n; i++) {
			int.TryParse(App.chara[i][START_NUM], out App.charaNum[i]);
		}
		App.itemNum = new int[App.item.Length];
		for (int i = 0; i < App.item.Length; i++) {
			// Every item row needs a cell at START_NUM, since no length check is made here.
			int.TryParse(App.item[i][START_NUM], out App.itemNum[i]);
		}
		int storyMax = 0;
		foreach (string[] v in App.stagedata) {
			if (int.TryParse(v[S_STORY], out num) && num > storyMax) {
				storyMax = num;
			}
		}
		// Sized to the largest story ID plus one so that an ID indexes it directly; IDs 0, 3 and 1
		// give a length of 4.
		App.cntLookedStory = new int[storyMax + 1];
		App.isAnnotation = new bool[App.item.Length];
		App.firstTimePlay = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm");

		// 保存済みなら読み戻す
		if (User.IsUserData("check_data")) {
			User.GetData("floor", out App.floor);
			User.GetData("stage", out App.stage);
			User.GetData("loopcnt", out App.loopcnt);
			User.GetData("stopFloor", out App.stopFloor);
			User.GetData("prod", out App.prod);
			User.GetData("ruikeiProd", out App.ruikeiProd);
			User.GetData("highProd", out App.highProd);
			User.GetData("ruikeiDamage", out App.ruikeiDamage);
			User.GetData("highDamage", out App.highDamage);
			User.GetData("touchRuikeiDamage", out App.touchRuikeiDamage);
			User.GetData("firstTimePlay", out App.firstTimePlay);
			User.GetData("enemyEncountCnt", out App.enemyEncountCnt);
			User.GetData("winCnt", out App.winCnt);
			User.GetData("loseCnt", out App.loseCnt);
			User.GetData("tapCnt", out App.tapCnt);
			User.GetData("boostTimer", out App.boostTimer);
			User.GetData("prodBoostSpeed", out App.prodBoostSpeed);
			User.GetData("spAttackID", out App.spAttackID);
			User.GetData("spAttackTimer", out App.spAttackTimer);
			User.GetData("spAttackMax", out App.spAttackMax);
			User.GetData("charaClassNum", out App.charaClassNum);
			User.GetData("isNegativeFeedBack", out App.isNegativeFeedBack);
			// These arrays were sized from the tables above, so saved entries past that size are
			// not read.
			GetArray("charaNum_", App.charaNum);
			GetArray("itemNum_", App.itemNum);
			GetArray("cntLookedStory_", App.cntLookedStory);
			for (int i = 0; i < App.isTutorial.Length; i++) {
				User.GetData("isTutorial_" + i, out App.isTutorial[i]);
			}
		}

		// キャラの強さ(購入後と同じ計算)
		App.charaSpeed = new double[App.charaNum.Length];
		for (int i = 0; i < App.charaNum.Length; i++) {
			double init = 0;
			double.TryParse(App.chara[i][2], out init);
			// Negative counts, such as the locked value -1, are clamped to 0; a base cell that is
			// not a number counts as 0.
			App.charaSpeed[i] = Calc.GetCharaDamage(i, System.Math.Max(0, App.charaNum[i]), init);
		}
		// Makes MainController recompute the total auto-attack speed.
		App.isUpdatedCharaSpeed = false;
		// Saving at once writes check_data on a first launch.
		Sav();
	}

	// 保存にない添字は表の値のまま
	private void GetArray (string key, int[] dest) {
		for (int i = 0; i < dest.Length; i++) {
			if (User.IsUserData(key + i)) {
				User.GetData(key + i, out dest[i]);
			}
		}
	}

	private void SetArray<T> (string key, T[] src) {
		for (int i = 0; i < src.Length; i++) {
			User.SetData(key + i, src[i]);
		}
	}

	public void Sav () {
		User.SetData("floor", App.floor);
		User.SetData("stage", App.stage);
		User.SetData("loopcnt", App.loopcnt);
		User.SetData("stopFloor", App.stopFloor);
		User.SetData("prod", App.prod);
		User.SetData("ruikeiProd", App.ruikeiProd);
		User.SetData("highProd", App.highProd);
		User.SetData("ruikeiDamage", App.ruikeiDamage);
		User.SetData("highDamage", App.highDamage);
		User.SetData("touchRuikeiDamage", App.touchRuikeiDamage);
		User.SetData("firstTimePlay", App.firstTimePlay);
		User.SetData("enemyEncountCnt", App.enemyEncountCnt);
		User.SetData("winCnt", App.winCnt);
		User.SetData("loseCnt", App.loseCnt);
		User.SetData("tapCnt", App.tapCnt);
		User.SetData("boostTimer", App.boostTimer);
		User.SetData("prodBoostSpeed", App.prodBoostSpeed);
		User.SetData("spAttackID", App.spAttackID);
		User.SetData("spAttackTimer", App.spAttackTimer);
		User.SetData("spAttackMax", App.spAttackMax);
		User.SetData("charaClassNum", App.charaClassNum);
		User.SetData("isNegativeFeedBack", App.isNegativeFeedBack);
		SetArray("charaNum_", App.charaNum);
		SetArray("itemNum_", App.itemNum);
		SetArray("cntLookedStory_", App.cntLookedStory);
		SetArray("isTutorial_", App.isTutorial);
		User.SetData("check_data", 1);
		User.Save();
	}
}
