/*
 * A static store for the game's shared state. It holds data tables (chara, item, stagedata, num,
 * simplePopup), live progress counters such as prod, floor and stage, animation and UI flags, and
 * a language string table. Helpers update production totals and the high score, expand
 * %placeholders% in text, choose an evolution prefix from a character's count, and load a stage
 * row's settings for the current floor through Calc. stagedata, charaNum, charaSpeed and num must
 * be filled before LoadFloorData or JudgeCharaEvo run, and User must be set up for Rep.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace VelriNex
{
    /// <summary>
    /// アプリケーションの固有情報
    /// 固定データとライブデータの保存
    /// </summary>
    public static class App
    {
        public static string confPath = string.Empty;
        public static string confFileName = "bakumatsushoot.txt";
        /// <summary>
        /// Filled through UpdateLang and read through GetLang.
        /// </summary>
        private static Dictionary<string, string> lang = new Dictionary<string, string>();
        
        public static int[] charaNum;
        public static double[] charaSpeed;
        public static GameObject nowPopupObj;
        public static int[] cntLookedStory;

        public static int[] enemyIDs;
        public static int[] itemNum;
        public static bool[] isAnnotation;
        public static string[][] chara;
        public static string[][] item;
        public static string[][] stagedata;
        public static Dictionary<string, string[]> simplePopup;
        public static Dictionary<string, float> num;
		public static bool isPostBoost = false;
        public static GameObject nowWindowObj;

        /// <summary>
        /// Compared and updated by CameraUtility.SceneTrans, so it must hold a key of that class's
        /// scenePos table.
        /// </summary>
        public static string sceneName = "LoadingScene";
        /// <summary>
        /// JudgeCharaEvo returns no prefix for this character index, whatever its count.
        /// </summary>
        public static readonly int charaNoEvoID = 3;
        /// <summary>
        /// A count at or above 50 gives "v1_"; a count at or above charaEvoNumV2 (100) gives "v2_".
        /// </summary>
        public static readonly int charaEvoNumV1 = 50;
        public static readonly int charaEvoNumV2 = 100;


        public static int loadCompleteZIP = 0;
        public static string sharePath = string.Empty;
        public static long floor = 1;
        public static int stage = 1;
        public static int loopcnt = 0;
        public static double prod = 0;
        public static double ruikeiProd = 0;
        public static double highProd = 0;
        public static double prodSpeed = 0;
        public static double ruikeiDamage = 0;
        public static double highDamage = 0;
        public static double touchRuikeiDamage = 0;
        public static string firstTimePlay = string.Empty;
        public static int enemyEncountCnt = 0;
        public static int winCnt = 0;
        public static int loseCnt = 0;
        public static float boostTimer = 0;
        public static int norma = 0;
        public static int spAttackID = 1;
        public static float spAttackTimer = 180;
        public static int spAttackMax = 180;
        public static double playerHP = 0;
        public static int tapCnt = 0;
        public static double prodBoostSpeed = 0;
        public static long stopFloor = 0;

        public static int charaClassNum = 2;
        /// <summary>
        /// One slot per TUTORIAL_GROUP name, so adding an enum member resizes this array.
        /// </summary>
        public static bool[] isTutorial = new bool[Enum.GetNames(typeof(TUTORIAL_GROUP)).Length];

        public static bool isMenuOpen = false;
        public static bool isClearAnim = false;
        public static bool isGameOverAnim = false;
        public static bool isStoryModeAnim = false;
        public static bool isEffectAnim = false;
        public static bool isTouchAnim = false;
        public static bool isCoinGetAnim = false;
        public static bool isNextStageAnim = false;
        public static bool isRetryStageAnim = false;
        public static bool isLoadingAnim = false;
        public static bool isStageStartAnim = false;
        public static bool isTutorialPopupAnim = false;
        public static int naviID = 0;
        public static bool isTouchClock = false;
        public static bool isTouchAble = false;
        public static bool isNegativeFeedBack = false;
        public static bool isDebug = false;
        public static bool isInit = false;
        public static bool isFinish = false;
        public static bool isUpdatedCharaSpeed = false;

        public static int selectPopupCharaID = 0;
        public static string selectPopupCharaMode = "walk";
        public static int selectPopupCharaType = 0;
        public static int selectPopupItemID = 0;
        public static int selectStoryID = 0;
        public static long resumeTimer = 0;
        public static long oldResumeTimer = 0;
        public static bool isInputWait = false;
        public static int ItemRecoveryCapsuleID = 9;
        public static int storyPage = 0;
        public static int StoryPageMAX = 1;
        public static bool isMesBoxClick = false;
        public static int enemyEvo = 0;

        public static double EnemyMAXHP = 0;
        public static double enemyGold = 0;
        public static float enemyDamage = 0;
        public static float enemySpeed = 0;
        public static float enemyAppearMin = 0;
        public static float enemyAppearMax = 0;

        public static int backgroundID = 1;

        public static int BGM_ID = -1;// SetUserでコントロール移動
        public static bool isHeavyUser = false;
        /// <summary>
        /// Twenty plain names, followed by five boss names that each appear three times.
        /// </summary>
        public static string[] charaName = {"raion","usagi","saru","okojo",
            "kitsune","banbi","nezumi","tora","kuma","pengin","koara","tanuki","neko",
            "risu","maccho","osyare","kangaru","yandere","kisi","robo","boss_raion",
            "boss_raion","boss_raion","boss_usagi","boss_usagi","boss_usagi",
            "boss_saru","boss_saru","boss_saru","boss_okojo","boss_okojo",
            "boss_okojo","boss_kitsune","boss_kitsune","boss_kitsune" };
        public static string[,] charaStatus = {
            {"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},
            {"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},{"0","0","012"},
            {"0","0","012"},{"0","0","012"},
            {"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},
            {"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},
            {"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},{"0","0","0000012"},


        };
        /// <summary>
        /// Example: with prod 90, highProd 100 and delta 20, prod becomes 110, ruikeiProd grows by
        /// 20 and highProd becomes 110.
        /// </summary>
        public static void AddProd(double delta)
        {
            prod += delta;
            ruikeiProd += delta;
            if (prod > highProd)
            {
                highProd = prod;
            }
        }
        /// <summary>
        /// delta is added as given, so a reduction needs a negative value; the result is clamped at
        /// 0 (prod 30, delta -50 → 0). ruikeiProd and highProd are left unchanged.
        /// </summary>
        public static void SubProd(double delta)
        {
            prod += delta;
            if (prod < 0)
            {
                prod = 0;
            }
        }
        /// <summary>
        /// Empty input returns at once. Otherwise each token is replaced in turn: %chip% with
        /// User.chip, %LANGUAGE% with User.languageDir, and %prod% with prod formatted by
        /// NumberUtility.
        /// </summary>
        public static string Rep(string str)
        {
            if( str == string.Empty)
            {
                return string.Empty;
            }
            str = str.Replace("%newline%" , System.Environment.NewLine);
            str = str.Replace("%comma%" , "," );
            str = str.Replace("%chip%" , string.Empty + User.chip );
            str = str.Replace("%LANGUAGE%" , User.languageDir);
            str = str.Replace("%prod%" , NumberUtility.FormatUnit(prod , 2, false));
            return str;
        }
        /// <summary>
        /// Example: charaNum[5] = 75 gives "v1_" and 120 gives "v2_". Index 3, or an index past the
        /// end of charaNum, gives "".
        /// </summary>
        public static string JudgeCharaEvo(int n)
        {
            string cEvo = string.Empty;
            if (n == App.charaNoEvoID)
            {
                return cEvo;
            }
            if (n >= charaNum.Length)
            {
                return cEvo;
            }
            if (charaNum[n] >= App.charaEvoNumV2)
            {
                cEvo = "v2_";
            }
            else if (charaNum[n] >= App.charaEvoNumV1)
            {
                cEvo = "v1_";
            }
            return cEvo;
        }
        /// <summary>
        /// stage is 1-based. Column 3 is the background id, 4 the sound to play, 6 the
        /// pipe-separated enemy ids, 7 enemyEvo, 8 norma and 9–12 floats; "-" keeps the current
        /// value. When column 6 is "-", all enemy fields, HP and gold included, keep their previous
        /// values.
        /// </summary>
        public static void LoadFloorData()
        {
            enemyEncountCnt++;
            isStageStartAnim = true;
            var v = stagedata[stage - 1];
            if (v[3] != "-")
            {
                // int.TryParse writes 0 on failure, so a cell that is not numeric sets
                // backgroundID to 0 rather than leaving it unchanged.
                int.TryParse(v[3], out backgroundID);
            }
            if (v[4] != "-")
            {
                SoundManager.instance.Play(v[4], true, false);
            }
            if (v[6] != "-")
            {
                var idTexts = v[6].Split("|"[0]);
                enemyIDs = new int[idTexts.Length];
                for (int i = 0; i < idTexts.Length; i++)
                {
                    int.TryParse(idTexts[i], out enemyIDs[i]);
                }
                // Both values depend on App.floor, not on stage. GetEnemyGold calls GetEnemyHP
                // again, so its random spread is independent of EnemyMAXHP.
                EnemyMAXHP = Calc.GetEnemyHP(App.floor);
                enemyGold = Calc.GetEnemyGold(App.floor);

                norma = 0;
                int.TryParse(v[8], out norma);
                enemyEvo = 0;
                int.TryParse(v[7], out enemyEvo);
                enemyDamage = 0;
                // InvariantCulture makes "1.5" parse the same on devices that use a comma as the
                // decimal separator.
                float.TryParse(v[9], NumberStyles.Float, CultureInfo.InvariantCulture, out enemyDamage);
                enemySpeed = 0;
                float.TryParse(v[10], NumberStyles.Float, CultureInfo.InvariantCulture, out enemySpeed);

                enemyAppearMin = 0;
                float.TryParse(v[11], NumberStyles.Float, CultureInfo.InvariantCulture, out enemyAppearMin);
                enemyAppearMax = 0;
                float.TryParse(v[12], NumberStyles.Float, CultureInfo.InvariantCulture, out enemyAppearMax);
            }
            // Runs on every floor load, outside the enemy block.
            playerHP = charaSpeed[0];
        }
        public static void Init()
        {
            confPath = Application.persistentDataPath + "/" + confFileName;

            // 開発中のみ削除するように設計
            if (Debug.isDebugBuild && File.Exists(confPath))
            {
                File.Delete(confPath);
            }
        	User.Init ();
		}
        /// <summary>
        /// The latest value for a key replaces any earlier one.
        /// </summary>
        public static void UpdateLang(string key, string val)
        {
            // 新規は上書きする方式
            if (lang.ContainsKey(key))
            {
                lang[key] = val;
            }
            else
            {
                lang.Add(key, val);
            }
        }
        /// <summary>
        /// A missing key is logged and returns "", so callers never get an exception here.
        /// </summary>
        public static string GetLang(string key)
        {
            if (lang.ContainsKey(key))
            {
                return lang[key];
            }
            Debug.Log("Failed Get Lang:" + key);
            return string.Empty;
        }


    }
}
