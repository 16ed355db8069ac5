/*
 * Steps the first-run tutorial through a static progress counter. OnReceive advances it on a
 * message tap at steps listed in MES_STEPS, or on a "Check_N" that matches the current step.
 * Update runs BeginStep once per new step, advances steps 5, 19 and 21 on EnemyView flags, and at
 * step 22 marks FIRST done and saves. Once FIRST is done, it only shows the navi message for
 * App.naviID; a message tap closes it, marks isTutorial[naviID - 1] and saves.
 */
using UnityEngine;
using VelriNex;

// 初回チュートリアルの進行と、ショップ・ヒストリー・シェアのナビ
public class TutorialController : MonoBehaviour {

	public static int progress = 0;

	// 文章のタップで進む段階
	private static readonly int[] MES_STEPS = { 0, 1, 2, 3, 4, 6, 7, 8, 12, 15, 18, 20 };
	private const int END_STEP = 22;

	/// <summary>
	/// Starts at -1 so that step 0 begins on the first Update.
	/// </summary>
	private int oldProgress = -1;
	private int naviID = 0;
	private TutorialView tutorialView;
	private EnemyView enemyView;

	// "Mes":文章のタップ "Check_N":段階Nの操作をした
	public void OnReceive (string action) {
		if (action == "Mes") {
			if (naviID > 0) {
				App.isTutorial[naviID - 1] = true;
				App.naviID = 0;
				naviID = 0;
				tutorialView.Hide();
				UserDataManager.instance.Sav();
			} else if (!App.isTutorial[(int)TUTORIAL_GROUP.FIRST] && System.Array.IndexOf(MES_STEPS, progress) >= 0) {
				progress++;
			}
		} else if (action == "Check_" + progress) {
			progress++;
		}
	}

	void Start () {
		tutorialView = GetComponent<TutorialView>();
		progress = 0;
	}

	void Update () {
		tutorialView.progress = progress;
		if (App.isTutorial[(int)TUTORIAL_GROUP.FIRST]) {
			// ナビ
			if (App.naviID > 0 && naviID != App.naviID) {
				naviID = App.naviID;
				tutorialView.Show("tutorial_navi_" + naviID);
			}
			return;
		}
		if (enemyView == null) {
			enemyView = GameObject.Find("EnemyController").GetComponent<EnemyView>();
		}
		if (progress != oldProgress) {
			oldProgress = progress;
			BeginStep();
		}
		switch (progress) {
		case 5:
			if (enemyView.isFirstEnemyDestroy) progress++;
			break;
		case 19:
			if (enemyView.isDelayAllEnemy) progress++;
			break;
		case 21:
			if (enemyView.isTutorialSPAttack) progress++;
			break;
		case END_STEP:
			// The FIRST flag set here sends the next Update down the navi path instead.
			App.isTutorial[(int)TUTORIAL_GROUP.FIRST] = true;
			tutorialView.Hide();
			UserDataManager.instance.Sav();
			break;
		}
	}

	void BeginStep () {
		// 購入の段階で開いたままのキャラポップアップを閉じる
		if ((progress == 12 || progress == 15 || progress == 18) && App.nowPopupObj != null) {
			Destroy(App.nowPopupObj);
		}
		if (progress == 5) {
			enemyView.ActionTutorialEntry();
		} else if (progress == 19) {
			// チュートリアル中は閉じられないショップを閉じて戦闘へ
			if (App.nowWindowObj != null) Destroy(App.nowWindowObj);
			enemyView.ActionAllEntry();
		} else if (progress == 13 || progress == 16) {
			// 刀・大将のボタンが見えるところまでショップを送る
			GameObject.Find("CharaShopController").SendMessage("OnRecieve", progress == 13 ? "ScrollJump1" : "ScrollJump2");
		}
		if (progress < END_STEP) {
			tutorialView.Show("tutorial_mes_" + progress);
		}
	}
}
