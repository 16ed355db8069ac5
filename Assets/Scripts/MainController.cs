/*
 * Drives the main screen each frame from static App state. Start loads floor data, changes to
 * HomeScene and counts a launch. Update counts down the stage-start display, boost, special-attack
 * cooldown and effect, and recomputes auto-attack speed when flagged. On a clear it records
 * milestones, picks the floor's story and opens the next-stage popup, or else the game-over popup.
 */
using UnityEngine;
using VelriNex;

// メイン画面の進行(ステージ開始・タイマー・クリアとゲームオーバーのポップアップ)
public class MainController : MonoBehaviour {

	// ステージ開始の表示時間
	private const float STAGE_START_TIME = 1.5f;
	// 必殺技の演出時間
	private const float EFFECT_TIME = 2.0f;

	private float stageStartTimer;
	private float effectTimer;
	private GameObject popup;

	void Start () {
		// 敵の初期化より先にフロアを読む
		App.LoadFloorData();
		CameraUtility.instance.SceneTrans("HomeScene");
		// 起動回数を数える(タイトルを抜けた時点でレビューの設定は読み込み済み)
		ReviewManager.instance.CheckPoint_Start();
	}

	void Update () {
		float dt = Time.deltaTime;

		// ステージ開始の表示が終わったら敵を出す(ストーリー中は待つ)
		if (App.isStageStartAnim && !App.isStoryModeAnim) {
			stageStartTimer += dt;
			if (stageStartTimer >= STAGE_START_TIME) {
				stageStartTimer = 0;
				App.isStageStartAnim = false;
			}
		}

		// ブーストの残り時間(終わったら再計算)
		if (App.boostTimer > 0) {
			App.boostTimer -= dt;
			if (App.boostTimer <= 0) {
				App.boostTimer = 0;
				App.prodBoostSpeed = 0;
				App.isUpdatedCharaSpeed = false;
			}
		}

		// 必殺技のクールタイム
		App.spAttackTimer = Mathf.Max(0, App.spAttackTimer - dt);
		// Touches are allowed only once the cooldown has reached zero.
		App.isTouchAble = App.spAttackTimer <= 0;

		// 自動攻撃の速さ
		if (!App.isUpdatedCharaSpeed) {
			double speed = 0;
			// Sums the speed of owned characters (count above zero) from index 2 on; e.g. speeds 3
			// and 5 with counts 1 and 0 give 3, which a boost multiplier of 2 makes 6.
			for (int i = 2; i < App.charaNum.Length; i++) {
				if (App.charaNum[i] > 0) {
					speed += App.charaSpeed[i];
				}
			}
			if (App.boostTimer > 0) {
				speed *= App.prodBoostSpeed;
			}
			App.prodSpeed = speed;
			App.isUpdatedCharaSpeed = true;
		}

		// 必殺技の演出
		if (App.isEffectAnim) {
			effectTimer += dt;
			if (effectTimer >= EFFECT_TIME) {
				effectTimer = 0;
				App.isEffectAnim = false;
			}
		}

		// 累計生産量が節目を超えたらインタースティシャル
		AdManager.ins.ShowTotalProdInter(App.ruikeiProd);

		// クリア
		if (App.isClearAnim) {
			App.isClearAnim = false;
			// レビュー催促とキャンペーンの達成地点
			ReviewManager.instance.CheckPoint_Stage((int)App.floor);
			AdManager.ins.CheckCampaignPoint("floor_" + App.floor);
			App.selectStoryID = 0;
			// TryParse leaves 0 when the floor row's story cell is not a number.
			int.TryParse(App.stagedata[App.stage % App.stagedata.Length][UserDataManager.S_STORY], out App.selectStoryID);
			App.isNextStageAnim = true;
		}

		// ポップアップはボタンが閉じる(InputManager)
		if (popup == null) {
			if (App.isNextStageAnim) {
				popup = Util.CreatePopup("Prefab/Popup/NextStagePopup", "NextStagePopup", null, true);
			} else if (App.isGameOverAnim) {
				popup = Util.CreatePopup("Prefab/Popup/GameOverPopup", "GameOverPopup", null, true);
			}
		}
	}
}
