/*
 * Runs one stage's enemy wave. It spawns enemies into a fixed slot array on a random timer until
 * the kill quota has been spawned, and steps each enemy through a MOVE, ATTACK and DESTROY state
 * machine. It also keeps a current target that takes passive damage each step and extra damage on
 * taps. InitMain must run first, because it allocates enemyStatusList to match enemyObjs and
 * resets the counters; after that, UpdateMain or UpdateTutorial advances the scene by
 * Time.deltaTime on each call. Damage from every source goes through CheckGameOver, which only
 * lowers HP and switches the state to DESTROY. AnimEnemy then plays the destroy frames, removes
 * the object, pays gold and raises the clear flag once the quota is met.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class EnemyView : MonoBehaviour {

	private const float START_LINE = 1.0f;
	/// <summary>
	/// Z position where a moving enemy stops and switches to ATTACK. Enemies spawn at START_LINE (z
	/// = 1) and advance toward negative z.
	/// </summary>
	private const float ATTACK_THRESHOLD = -7.8f;
	/// <summary>
	/// Sentinel meaning no target for aimID. It is also the default of EntryEnemy's speed argument,
	/// meaning use App.enemySpeed.
	/// </summary>
	private const  int NOT_FOUND = -1;
	/// <summary>
	/// Half-width of the spawn band, and the clamp applied to the sideways sway.
	/// </summary>
	private const float RANGE_X = 115.0f;
	private const float ENEMY_ENTRY_ANIM = 0.1f;
	private const float ENEMY_DESTROY_ANIM = 0.1f;
	public enum ANIM_STATUS {
		MOVE,
		ATTACK,
		DESTROY
	}

	/// <summary>
	/// Per-slot state whose index matches enemyObjs. Because this is a struct, the code writes
	/// through enemyStatusList[i].field directly; a local copy would change only the copy.
	/// </summary>
	[System.Serializable]
	public struct EnemyStatus
	{
		public Image uiImg_HP;
		public GameObject Img_Target;
		public Text uiText_HP;
		public Renderer renderer;
		public Canvas canvas;
		public int id;
		public float hp;
		public float hpMAX;
		/// <summary>
		/// Counts down, and each expiry is reloaded from frontTimeInterval. In MOVE an expiry
		/// advances the enemy by frontSpeed; in ATTACK it lands one hit on the player.
		/// </summary>
		public float frontTimer;
		public float frontTimeInterval;
		public float frontSpeed;
		public float animTimer;
		/// <summary>
		/// Index into the App.charaStatus frame list for the current state. It wraps at the list's
		/// end and is reset to 0 on every state change.
		/// </summary>
		public int animCnt;
		public ANIM_STATUS animStatus;
		/// <summary>
		/// Compared with animStatus after each AnimEnemy step so that state-entry work runs once.
		/// </summary>
		public ANIM_STATUS animOldStatus;
		public UtilPrefabPool Group_Damage;
	}
	public EnemyStatus[] enemyStatusList;
	public Text uiText_Norma;
	public Image uiImage_Bg;
	public GameObject Obj_WarningAnimation;
	public Image uiImage_BOSS_HP;
	public Text uiText_BOSS_HP;
	public Image uiImage_Player_HP;
	public Text uiText_Player_HP;
	public SpriteRenderer Sprite_Blood;
	
	
	

		
	private string NORMA_TEXT = "クリアまで:{0}/{1}";
	private string BOSS_TEXT = "BOSS!!";
	private string DAMAGE_TEXT = "-{0}";
	/// <summary>
	/// Fixed slots where a null entry is free. The array length caps how many enemies can be alive
	/// at once and sizes enemyStatusList.
	/// </summary>
	public GameObject[] enemyObjs = new GameObject[10];
	private int enemyDestroyNorma = 10;
	private float entryTimer;
	/// <summary>
	/// Number of enemies spawned so far. Spawning stops once it reaches enemyDestroyNorma.
	/// </summary>
	private float entryCnt;
	private int enemyDestroyCnt;
	public int aimID = NOT_FOUND;
	public float gameTimer;
	public int attackCnt;
	public bool isDelayDoubleEnemy;
	public bool isDelayAllEnemy;
	public bool isTutorialSPAttack;
	public bool isFirstEnemyDestroy;
	public Text uiText_TargetChange;
	private int tapInterstitialCnt;
	private int tapInterstitialMax;
	/// <summary>
	/// While true, nearest-enemy targeting is suspended and the manual pick is kept until that
	/// enemy is gone or dying.
	/// </summary>
	private bool isTargetChanging;
	private bool isBossBattle;
	private float moveTimer;
	
	public void InitMain()
	{
		// A small positive value, so the first spawn happens on the first unblocked UpdateMain
		// step.
		entryTimer = 0.01f;
		entryCnt = 0;
		enemyDestroyCnt = 0;
		enemyDestroyNorma = App.norma;
		aimID = NOT_FOUND;
		NORMA_TEXT = App.GetLang("norma_text");
		BOSS_TEXT = App.GetLang("boss_norma_text");
		DAMAGE_TEXT = App.GetLang("damage_num_text");
		// If the bound value does not parse, TryParse leaves tapInterstitialMax at 0, and the
		// check in ActionTap is then met on every tap.
		int.TryParse(Server.GetBind("tap_interstitial_cnt"), out tapInterstitialMax);
		uiText_TargetChange.text = App.GetLang("bt_target_change_text");
		isTargetChanging = false;
		// A quota of exactly 1 selects the boss layout in EntryEnemy and the BOSS_TEXT counter
		// format.
		if (enemyDestroyNorma == 1)
		{
			isBossBattle = true;
		}
		else
		{
			isBossBattle = false;
		}
		
		// A fresh array resets every slot to default values, so animStatus starts as MOVE, the
		// first enum member.
		enemyStatusList = new EnemyStatus[enemyObjs.Length];
		
		uiText_Norma.text = string.Format(isBossBattle ? BOSS_TEXT: NORMA_TEXT, 0, enemyDestroyNorma);//0/30
		uiImage_Bg.sprite = Resources.Load<Sprite>(string.Format("Image/UI/Stage{0:D2}", App.backgroundID));
		// Removes any enemies left over from a previous run.
		for (var i = 0; i < enemyObjs.Length; i++)
		{
			Destroy(enemyObjs[i]);
		}
		uiImage_Player_HP.fillAmount = 1.0f;
		// charaSpeed[0] serves as the player's maximum HP here and as the fill divisor in
		// AnimEnemy.
		uiText_Player_HP.text = NumberUtility.FormatUnit(App.playerHP, 2) + "/" +　NumberUtility.FormatUnit(App.charaSpeed[0], 2);
		// The blood overlay starts fully transparent; AnimEnemy raises its alpha as player HP
		// falls.
		Sprite_Blood.color = new Color(1,0,0,0);
		Obj_WarningAnimation.SetActive(false);
		gameTimer = 0;
		attackCnt = 0;
	}
	/// <summary>
	/// Same targeting and marker logic as UpdateMain, but with no menu edge handling, no spawning,
	/// no game timer and no passive damage.
	/// </summary>
	public void UpdateTutorial()
	{
		if (App.isNextStageAnim
			|| App.isRetryStageAnim
			|| App.isStoryModeAnim
			|| App.isClearAnim
			|| App.isGameOverAnim
			|| App.isStageStartAnim)
		{
			return;
		}
		
		AnimEnemy();
		
		if (!isTargetChanging)
		{
			//一番近い奴をターゲット
			var oldZ = float.MaxValue;
			for (var i = 0; i < enemyObjs.Length; i++)
			{
				if (enemyObjs[i] == null)
				{
					continue;
				}
				if (enemyStatusList[i].animStatus == ANIM_STATUS.DESTROY)
				{
					continue;
				}
				var pos = enemyObjs[i].transform.position;
				// The nearest enemy is the one with the smallest z. The strict comparison keeps
				// the lower index on ties; for z values 1, -3 and -3, slot 1 wins.
				if (oldZ > pos.z)
				{
					oldZ = pos.z;
					aimID = i;
				}
			}
			// An oldZ still at its initial value means no live, non-dying enemy was found.
			if (oldZ == float.MaxValue)
			{
				aimID = NOT_FOUND;
			}
		}
		else
		{
			// Once the manual target disappears or starts dying, the flag drops, and the next call
			// goes back to nearest-enemy targeting.
			if (aimID == NOT_FOUND || enemyObjs[aimID] == null || enemyStatusList[aimID].animStatus == ANIM_STATUS.DESTROY)
			{
				aimID = NOT_FOUND;
				isTargetChanging = false;
			}
		}
		if (aimID != NOT_FOUND)
		{
			if (enemyStatusList[aimID].Img_Target != null)
			{
				enemyStatusList[aimID].Img_Target.SetActive(true);
			}
		}
		// Hides the marker on every other enemy, so only the current target shows one.
		for (var i = 0; i < enemyObjs.Length; i++)
		{
			if (enemyObjs[i] == null)
			{
				continue;
			}
			if (i == aimID)
			{
				continue;
			}
			if (enemyStatusList[i].Img_Target != null)
			{
				enemyStatusList[i].Img_Target.SetActive(false);
			}
		}
	}
	public void UpdateMain () {
		// On the step where a window appears or disappears, only isMenuOpen is toggled and the
		// rest of the step is skipped.
		if (App.nowWindowObj != null)
		{
			if (!App.isMenuOpen)
			{
				App.isMenuOpen = true;
				return;
			}
		}
		else
		{
			if (App.isMenuOpen)
			{
				App.isMenuOpen = false;
				return;
			}
		}
		if (App.isMenuOpen
			|| App.isNextStageAnim
			|| App.isRetryStageAnim
			|| App.isStoryModeAnim
			|| App.isClearAnim
			|| App.isGameOverAnim
			|| App.isStageStartAnim)
		{
			return;
		}
		//敵出現
		if (entryCnt < enemyDestroyNorma)
		{
			// When the countdown crosses zero, it is reloaded with a random delay and one spawn is
			// attempted. If every slot is full, EntryEnemy does nothing and entryCnt is unchanged,
			// so the next expiry tries again.
			if (entryTimer > 0)
			{
				entryTimer -= Time.deltaTime;
				if (entryTimer <= 0)
				{
					entryTimer = Random.Range(App.enemyAppearMin, App.enemyAppearMax);
					EntryEnemy();
				}
			}
		}
		AnimEnemy();
		gameTimer += Time.deltaTime;

		if (!isTargetChanging)
		{
			//一番近い奴をターゲット
			var oldZ = float.MaxValue;
			for (var i = 0; i < enemyObjs.Length; i++)
			{
				if (enemyObjs[i] == null)
				{
					continue;
				}
				if (enemyStatusList[i].animStatus == ANIM_STATUS.DESTROY)
				{
					continue;
				}
				var pos = enemyObjs[i].transform.position;
				if (oldZ > pos.z)
				{
					oldZ = pos.z;
					aimID = i;
				}
			}
			if (oldZ == float.MaxValue)
			{
				aimID = NOT_FOUND;
			}
		}
		else
		{
			if (aimID == NOT_FOUND || enemyObjs[aimID] == null || enemyStatusList[aimID].animStatus == ANIM_STATUS.DESTROY)
			{
				aimID = NOT_FOUND;
				isTargetChanging = false;
			}
		}
		if (aimID != NOT_FOUND)
		{
			if (enemyStatusList[aimID].Img_Target != null)
			{
				enemyStatusList[aimID].Img_Target.SetActive(true);
			}
			// Passive damage scales with frame time; for example, prodSpeed 30 over a 0.02 s step
			// gives 0.6 HP. It is added to the cumulative total before being applied.
			App.ruikeiDamage += (float)App.prodSpeed * Time.deltaTime;
			CheckGameOver((float)App.prodSpeed * Time.deltaTime, aimID);
		}
		for (var i = 0; i < enemyObjs.Length; i++)
		{
			if (enemyObjs[i] == null)
			{
				continue;
			}
			if (i == aimID)
			{
				continue;
			}
			if (enemyStatusList[i].Img_Target != null)
			{
				enemyStatusList[i].Img_Target.SetActive(false);
			}
		}
	}
	public void ActionTap()
	{
		if (App.isMenuOpen)
		{
			return;
		}
		if (aimID == NOT_FOUND)
		{
			return;
		}
		
		// Shows an interstitial every tapInterstitialMax taps, then restarts the count.
		tapInterstitialCnt++;
		if (tapInterstitialCnt >= tapInterstitialMax)
		{
			tapInterstitialCnt = 0;
			AdManager.ins.ShowInterstitial("tap_inter");
		}
		// Tap damage is charaSpeed[1], and it is added to both cumulative totals.
		App.ruikeiDamage += (float)App.charaSpeed[1];
		App.touchRuikeiDamage += (float)App.charaSpeed[1];
		App.tapCnt++;
		SoundManager.instance.Play("se/touch.mp3");
		CheckGameOver((float)App.charaSpeed[1], aimID);
		// The popup comes from the target's own pool. A null instance simply means no popup is
		// shown.
		var gobj = enemyStatusList[aimID].Group_Damage.GetInstance();
		if (gobj != null)
		{
			gobj.transform.localPosition = new Vector3(Random.Range(-0.1f, 0.1f), 0, -0.01f);
			gobj.transform.localScale = new Vector3(0.002f,0.002f,0.002f);
			// Shows the floored damage; for example, 12.7 is shown as 12.
			gobj.GetComponent<Text>().text = string.Format(DAMAGE_TEXT, Mathf.Floor((float)App.charaSpeed[1]));
		}
	}
	/// <summary>
	/// Cycles to the next occupied slot after the current one, wrapping to 0. For example, with 10
	/// slots, aimID 8 and only slot 1 occupied besides 8, the loop visits 9, 0 and 1 and stops at
	/// 1.
	/// </summary>
	public void ActionTargetChange()
	{
		if (App.isMenuOpen)
		{
			return;
		}
		if (aimID == NOT_FOUND)
		{
			return;
		}
		var cnt = 0;
		
		do
		{
			aimID++;
			if (aimID >= enemyObjs.Length)
			{
				aimID = 0;
			}
			cnt++;
		}
		while(enemyObjs[aimID] == null && cnt < enemyObjs.Length);
		
		if (enemyObjs[aimID] == null)
		{
			aimID = NOT_FOUND;
			return;
		}
		isTargetChanging = true;
	}
	/// <summary>
	/// Retargets to the given slot. A current target must already exist, and id must be a valid
	/// enemyObjs index.
	/// </summary>
	public void ActionTargetChangeForLongPush(int id)
	{
		if (App.isMenuOpen)
		{
			return;
		}
		if (aimID == NOT_FOUND)
		{
			return;
		}
		aimID = id;
		if (enemyObjs[aimID] == null)
		{
			aimID = NOT_FOUND;
			return;
		}
		if (enemyStatusList[aimID].animStatus == ANIM_STATUS.DESTROY)
		{
			aimID = NOT_FOUND;
			return;
		}
		isTargetChanging = true;
	}
	/// <summary>
	/// Hits every present enemy once. Damage is hpMAX times the enemy scale, plus the player scale
	/// and the base value, all read from App.num for the current spAttackID. For example, hpMAX 100
	/// with scale 0.5, player scale 10 and base 5 gives 65.
	/// </summary>
	public void ActionSPAttack()
	{
		if (App.isMenuOpen)
		{
			return;
		}
		if (!App.isTouchAble)
		{
			return;
		}
		if (App.isClearAnim || App.isGameOverAnim)
		{
			return;
		}
		App.spAttackTimer = 600;
		App.isEffectAnim = true;
		for (var i = 0; i < enemyObjs.Length; i++)
		{
			if (enemyObjs[i] == null)
			{
				continue;
			}
			var damage = enemyStatusList[i].hpMAX * App.num["sp_attack_e_scale_" + App.spAttackID] + App.num["sp_attack_p_scale_" + App.spAttackID] + App.num["sp_attack_base_" + App.spAttackID];
			CheckGameOver(damage, i);
		}
	}
	/// <summary>
	/// Tutorial variant with no menu or touch checks and a fixed 999999 damage. One second later it
	/// sets isTutorialSPAttack for outside code to poll.
	/// </summary>
	public void ActionTutorialSPAttack()
	{
		App.spAttackTimer = 600;
		App.isEffectAnim = true;
		for (var i = 0; i < enemyObjs.Length; i++)
		{
			if (enemyObjs[i] == null)
			{
				continue;
			}
			var damage = 999999;
			CheckGameOver(damage, i);
		}
		StartCoroutine(DelayTutorialSPAttack());
	}
	/// <summary>
	/// Spawns one enemy at speed 1, then a stationary one (speed 0) half a second later through
	/// DelayTutorialEntry.
	/// </summary>
	public void ActionTutorialEntry()
	{
		EntryEnemy(1);
		StartCoroutine(DelayTutorialEntry());
	}
	public void ActionAllEntry()
	{
		StartCoroutine(DelayTutorialAllEntry());
	}
	private IEnumerator DelayTutorialSPAttack()
	{
		yield return new WaitForSeconds(1);
		isTutorialSPAttack = true;
	}
	/// <summary>
	/// Spawns eight enemies 0.1 s apart at speed 0.1. Any spawn that finds no free slot is skipped.
	/// </summary>
	private IEnumerator DelayTutorialAllEntry()
	{
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		yield return new WaitForSeconds(0.1f);
		EntryEnemy(0.1f);
		isDelayAllEnemy = true;
	}
	private IEnumerator DelayTutorialEntry()
	{
		yield return new WaitForSeconds(0.5f);
		EntryEnemy(0f);
		isDelayDoubleEnemy = true;
	}
	
	/// <summary>
	/// Advances every enemy one step and writes its position back. It then handles state entry and
	/// turns the warning animation on only while any enemy is in ATTACK.
	/// </summary>
	private void AnimEnemy()
	{
		moveTimer += Time.deltaTime;
		var isWarning = false;
		for (var i = 0; i < enemyObjs.Length; i++)
		{
			if (enemyObjs[i] == null)
			{
				continue;
			}
			var pos = enemyObjs[i].transform.position;
			switch(enemyStatusList[i].animStatus)
			{
			case ANIM_STATUS.MOVE:
				if (enemyStatusList[i].renderer != null)
				{
					enemyStatusList[i].renderer.sortingOrder = 0;
				}
				if (enemyStatusList[i].canvas != null)
				{
					enemyStatusList[i].canvas.sortingOrder = 1;
				}
				//アニメ
				if (enemyStatusList[i].animTimer > 0)
				{
					enemyStatusList[i].animTimer -= Time.deltaTime;
					if (enemyStatusList[i].animTimer <= 0)
					{
						enemyStatusList[i].animTimer = ENEMY_ENTRY_ANIM;
						enemyStatusList[i].animCnt++;
						// App.charaStatus is indexed by the 1-based enemy id minus 1. Column 0
						// holds move frames, 1 destroy frames and 2 attack frames.
						if (enemyStatusList[i].animCnt >= App.charaStatus[enemyStatusList[i].id -1, 0].Length)
						{
							enemyStatusList[i].animCnt = 0;	
						}
						
						enemyStatusList[i].renderer.material.mainTexture = Resources.Load(string.Format("Image/chara/{0}/{1}_{2}", enemyStatusList[i].id, "01" , App.charaStatus[enemyStatusList[i].id -1, 0][enemyStatusList[i].animCnt])) as Texture;
					}
				}

				
				// Each step shifts x by cos(moveTimer + i). The slot index offsets the phase, so
				// enemies sway out of step with each other.
				pos += new Vector3(Mathf.Cos(moveTimer + i) ,0,0);
				pos.x = Mathf.Clamp(pos.x, -RANGE_X, RANGE_X);
				// With the 0.01 s interval set in EntryEnemy, this advances about once per step.
				// For example, at speed 0.5 the enemy goes from z = 1 to -8 after 18 advances, is
				// pinned to -7.8, and switches to ATTACK.
				if (enemyStatusList[i].frontTimer > 0)
				{
					enemyStatusList[i].frontTimer -= Time.deltaTime;
					if (enemyStatusList[i].frontTimer <= 0)
					{
						enemyStatusList[i].frontTimer = enemyStatusList[i].frontTimeInterval;
						pos += new Vector3(0, 0, -enemyStatusList[i].frontSpeed);
						//一定範囲を超えたらアタックモードへ
						if (pos.z < ATTACK_THRESHOLD)
						{
							pos.z = ATTACK_THRESHOLD;
							enemyStatusList[i].animStatus = ANIM_STATUS.ATTACK;
						}
					}
				}
				break;
			case ANIM_STATUS.ATTACK:
				if (enemyStatusList[i].renderer != null)
				{
					enemyStatusList[i].renderer.sortingOrder = 9999;
				}
				if (enemyStatusList[i].canvas != null)
				{
					enemyStatusList[i].canvas.sortingOrder = 10000;
				}
				if (enemyStatusList[i].animTimer > 0)
				{
					enemyStatusList[i].animTimer -= Time.deltaTime;
					if (enemyStatusList[i].animTimer <= 0)
					{
						enemyStatusList[i].animTimer = ENEMY_ENTRY_ANIM;
						enemyStatusList[i].animCnt++;
						if (enemyStatusList[i].animCnt >= App.charaStatus[enemyStatusList[i].id -1, 2].Length)
						{
							enemyStatusList[i].animCnt = 0;	
						}
						enemyStatusList[i].renderer.material.mainTexture = Resources.Load(string.Format("Image/chara/{0}/{1}_{2}", enemyStatusList[i].id, "03" , App.charaStatus[enemyStatusList[i].id -1, 2][enemyStatusList[i].animCnt])) as Texture;
					}
				}
				
				// Holds attackers on the threshold line.
				pos.z = ATTACK_THRESHOLD;
				isWarning = true;
				if (enemyStatusList[i].frontTimer > 0)
				{
					enemyStatusList[i].frontTimer -= Time.deltaTime;
					if (enemyStatusList[i].frontTimer <= 0)
					{
						enemyStatusList[i].frontTimer = enemyStatusList[i].frontTimeInterval;
						pos += new Vector3(0  ,0,0);
						attackCnt++;
						// Each expiry subtracts App.enemyDamage, with HP kept between 0 and its
						// current value. The blood alpha is (1 - fill) × 0.5; for example, a fill
						// of 0.4 gives 0.3.
						App.playerHP = Mathf.Clamp((float)(App.playerHP - App.enemyDamage), 0, (float)App.playerHP);
						uiImage_Player_HP.fillAmount = Mathf.Clamp01((float)(App.playerHP / App.charaSpeed[0]));
						
						uiText_Player_HP.text = NumberUtility.FormatUnit(App.playerHP, 2) + "/" + NumberUtility.FormatUnit(App.charaSpeed[0], 2);
						Sprite_Blood.color = new Color(1,0,0,(1 - uiImage_Player_HP.fillAmount) * 0.5f);
						// Game over is raised only when the FIRST tutorial flag is set.
						if (App.isTutorial[(int)TUTORIAL_GROUP.FIRST])
						{
							if (App.playerHP == 0)
							{
								App.isGameOverAnim = true;
								App.loseCnt++;
							}
						}
					}
				}
				break;
			case ANIM_STATUS.DESTROY:
				if (enemyStatusList[i].animTimer > 0)
				{
					enemyStatusList[i].animTimer -= Time.deltaTime;
					if (enemyStatusList[i].animTimer <= 0)
					{
						enemyStatusList[i].animTimer = ENEMY_DESTROY_ANIM;
						enemyStatusList[i].animCnt++;
						// When the destroy frames run out, the kill is counted, the object is
						// removed and the per-kill share of App.enemyGold (divided by App.norma)
						// is paid.
						if (enemyStatusList[i].animCnt >= App.charaStatus[enemyStatusList[i].id -1, 1].Length)
						{
							enemyStatusList[i].animCnt = 0;	
							//破壊
							enemyDestroyCnt++;
							uiText_Norma.text = string.Format(isBossBattle ? BOSS_TEXT: NORMA_TEXT, enemyDestroyCnt, enemyDestroyNorma);
							Destroy(enemyObjs[i]);
							App.AddProd(App.enemyGold / App.norma);
							//倒した数が規定を超えたらゲーム終了
							if (enemyDestroyCnt >= enemyDestroyNorma)
							{
								App.isClearAnim = true;
								App.winCnt++;
							}
						}
						
						enemyStatusList[i].renderer.material.mainTexture = Resources.Load(string.Format("Image/chara/destroy/{1}_{2}", enemyStatusList[i].id, "02" , App.charaStatus[enemyStatusList[i].id -1, 1][enemyStatusList[i].animCnt])) as Texture;
					}
				}
				if (pos.z < ATTACK_THRESHOLD)
				{
					pos.z = ATTACK_THRESHOLD;
				}
				
				break;
			}
			// Vector3 is a value type, so the edited position has to be assigned back to the
			// transform.
			enemyObjs[i].transform.position = pos;
			
			// State-entry work runs after the switch, so the new state's frames start on the next
			// step. On entering DESTROY it hides the HP bar, shows the Tishibuki child and
			// disables the BoxCollider.
			if (enemyStatusList[i].animStatus != enemyStatusList[i].animOldStatus)
			{
				enemyStatusList[i].animCnt = 0;	
				enemyStatusList[i].animOldStatus = enemyStatusList[i].animStatus;
				if (enemyStatusList[i].animStatus == ANIM_STATUS.DESTROY)
				{
					enemyStatusList[i].animTimer = ENEMY_DESTROY_ANIM;
					enemyStatusList[i].uiImg_HP.transform.parent.gameObject.SetActive(false);
					enemyObjs[i].FindDeep("Tishibuki", true).SetActive(true);
					enemyObjs[i].GetComponent<BoxCollider>().enabled = false;
				}
			}
			
		}
		if (isWarning)
		{
			Obj_WarningAnimation.SetActive(true);
		}
		else
		{
			Obj_WarningAnimation.SetActive(false);
		}
	}
	/// <summary>
	/// Applies damage to one slot. It ignores non-positive damage, empty slots and slots without an
	/// HP image.
	/// </summary>
	private void CheckGameOver(float damage, int id)
	{
		if (damage <= 0)
		{
			return;
		}
		if (enemyObjs[id] == null)
		{
			return;
		}
		if (enemyStatusList[id].uiImg_HP == null)
		{
			return;
		}

		// HP can only fall and never goes below 0.
		enemyStatusList[id].hp = Mathf.Clamp(enemyStatusList[id].hp - damage, 0, enemyStatusList[id].hp);
		enemyStatusList[id].uiImg_HP.fillAmount = Mathf.Clamp01(enemyStatusList[id].hp / enemyStatusList[id].hpMAX);				
		enemyStatusList[id].uiText_HP.text = NumberUtility.FormatUnit(enemyStatusList[id].hp) + "/" + NumberUtility.FormatUnit(enemyStatusList[id].hpMAX);
		// Anything under 1 HP counts as dead; for example, 5.5 HP hit for 5 leaves 0.5 and enters
		// DESTROY.
		if (enemyStatusList[id].hp < 1)
		{
			isFirstEnemyDestroy = true;
			SoundManager.instance.Play("se/destroy.wav");
						
			enemyStatusList[id].animStatus = ANIM_STATUS.DESTROY;
		}
		
	}
	/// <summary>
	/// A paramSpeed of -1 or less uses App.enemySpeed; 0 gives an enemy that never advances.
	/// </summary>
	private void EntryEnemy(float paramSpeed = NOT_FOUND)
	{

		//あいている箱を見つける
		var id = 0;
		
		for(id = 0; id < enemyObjs.Length; id++)
		{
			if (enemyObjs[id] == null)
			{
				break;
			}
		}
		
		// id equals the array length only when no slot is free, and then nothing spawns.
		if (id != enemyObjs.Length)
		{
			entryCnt++;
			//箱に入れる
			enemyObjs[id] = Instantiate(Resources.Load("Prefab/Enemy")) as GameObject;
			enemyObjs[id].transform.SetParent(transform);
			enemyStatusList[id].renderer = enemyObjs[id].GetComponent<Renderer>();
			enemyStatusList[id].uiImg_HP = enemyObjs[id].FindDeep("Img_HP", true).GetComponent<Image>();
			enemyStatusList[id].uiText_HP = enemyObjs[id].FindDeep("Text_HP", true).GetComponent<Text>();
			enemyStatusList[id].Img_Target = enemyObjs[id].FindDeep("Img_Target", true);
			enemyStatusList[id].Img_Target.SetActive(false);
			enemyObjs[id].name = "Enemy_" + id;
			
			// The boss starts on the attack line at large scale. It has no target marker, and the
			// shared boss HP bar is bound into its slot so that CheckGameOver updates that bar.
			if (isBossBattle)
			{
				enemyObjs[id].transform.position = new Vector3(0, 0, ATTACK_THRESHOLD);
				enemyObjs[id].transform.localScale = new Vector3(200,200,1);
				enemyStatusList[id].Img_Target = null;
				enemyStatusList[id].uiImg_HP.transform.parent.gameObject.SetActive(false);
				enemyStatusList[id].uiImg_HP = uiImage_BOSS_HP;
				enemyStatusList[id].uiText_HP = uiText_BOSS_HP;
				uiImage_BOSS_HP.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				// Normal enemies appear at a random x within ±RANGE_X on START_LINE.
				enemyObjs[id].transform.position = new Vector3(Random.Range(-RANGE_X, RANGE_X), -50, START_LINE);
				enemyStatusList[id].uiImg_HP.transform.parent.gameObject.SetActive(true);
				uiImage_BOSS_HP.transform.parent.gameObject.SetActive(false);
			}
			enemyStatusList[id].id = App.enemyIDs[Random.Range(0, App.enemyIDs.Length)];
			// Each enemy gets an equal share of EnemyMAXHP; for example, 3000 / 30 gives 100, so
			// the whole quota adds up to EnemyMAXHP. The float cast avoids integer division.
			enemyStatusList[id].hp = ((float)App.EnemyMAXHP / App.norma);
			enemyStatusList[id].hpMAX = enemyStatusList[id].hp;
			enemyStatusList[id].uiImg_HP.fillAmount = 1;
			enemyStatusList[id].uiText_HP.text = NumberUtility.FormatUnit(enemyStatusList[id].hpMAX) + "/" + NumberUtility.FormatUnit(enemyStatusList[id].hpMAX);
			enemyStatusList[id].frontTimer = 0.01f;
			enemyStatusList[id].frontTimeInterval = 0.01f;
			if (paramSpeed <= NOT_FOUND)
			{
				enemyStatusList[id].frontSpeed = App.enemySpeed;
			}
			else
			{
				enemyStatusList[id].frontSpeed = paramSpeed;
			}
			
			enemyStatusList[id].animTimer = ENEMY_ENTRY_ANIM;
			enemyStatusList[id].animCnt = 0;
			enemyStatusList[id].animStatus = ANIM_STATUS.MOVE;
			enemyStatusList[id].canvas = enemyObjs[id].FindDeep("Canvas", true).GetComponent<Canvas>();
			enemyObjs[id].GetComponent<BoxCollider>().enabled = true;
			enemyStatusList[id].Group_Damage = enemyObjs[id].FindDeep("Group_Damage", true).GetComponent<UtilPrefabPool>();
			// Clears damage popups left in the pool from the object's earlier use.
			enemyStatusList[id].Group_Damage.DeleteAll();
			
			// Shows the first move frame straight away instead of waiting for the first animTimer
			// expiry.
			enemyStatusList[id].renderer.material.mainTexture = Resources.Load(string.Format("Image/chara/{0}/{1}_{2}", enemyStatusList[id].id, "01" , "0")) as Texture;
			
		}
	}
}
