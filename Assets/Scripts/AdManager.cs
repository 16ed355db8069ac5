/*
 * Picks and rotates banner ad networks and triggers full-screen ads from weighted rates read
 * through Server.GetBind, keyed by User.languageFile. Start keeps one instance alive across scenes
 * and runs Init, which waits for the server and every network singleton, loads rates and counters,
 * shows the start interstitial and then loops IUpdate to re-roll the banner. Resume, tap, autoProd
 * and total-production triggers all go through ShowInterstitial, which calls DeactiveInterstitial
 * to hide banners for a second; Update counts that window down and resumes them. A callback given
 * to ShowInterstitial waits in delayCallback until DelayInterCallback runs it once.
 */
using System.Collections;
using VelriNex;
using UnityEngine;
using System;

/// <summary>
/// 広告を管理するクラス
/// 各SDKの数を調整して配信数を調整
/// </summary>
public class AdManager : MonoBehaviour, IRecieverMessage
{

    /// <summary>
    /// {0} takes User.languageFile and {1} the network name, so each language has its own banner
    /// weights; a missing or unparsable value leaves the weight at 0.
    /// </summary>
    private const string BANNER_RATE_KEY = "banner_rate_{0}_{1}";
    /// <summary>
    /// {0} is the language, {1} the interstitial type without its _inter suffix (start, pause, tap,
    /// autoprod, total_prod), {2} the network.
    /// </summary>
    private const string INTER_RATE_KEY = "inter_rate_{0}_{1}_{2}";
    private const string BANNER_AD_SWITCHING_SECONDS_KEY = "banner_ad_switching_seconds";
    /// <summary>
    /// The value is '|'-separated 'min-max' pairs, stored flat in autoProdRange by Init.
    /// </summary>
    private const string AI_RANGE_KEY = "autoprod_interstitial_range";
    /// <summary>
    /// The value is '|'-separated counts, one per range and in the same order as the ranges.
    /// </summary>
    private const string AI_CNT_KEY = "autoprod_interstitial_cnt";
    private const string PAUSE_CNT_KEY = "pause_interstitial_cnt";

    //ゲーム起動時初期表示用の
    public bool isInited = false;

    /// <summary>
    /// Passed as the total-production callback, so it runs once through delayCallback.
    /// </summary>
    public System.Action OnShowTotalProdInter;

    /// <summary>
    /// Unity does not serialize this field, so it always starts as start_inter at runtime.
    /// </summary>
    [System.NonSerialized]
    public string interstitial_type = "start_inter";

    private ServerManager SM;
    /// <summary>
    /// Holds only one callback; a later ShowInterstitial with a callback replaces one that has not
    /// run yet.
    /// </summary>
    private System.Action delayCallback;
    /// <summary>
    /// Seconds left during which banners stay hidden and new interstitials are refused; Update
    /// counts it down.
    /// </summary>
    private float interDeactiveTimer;
    /// <summary>
    /// Entries 2i and 2i+1 are the inclusive bounds of range i.
    /// </summary>
    private int[] autoProdRange;
    private int[] autoProdCntMAX;
    private int[] autoProdCnt;
    private int pauseCnt;
    /// <summary>
    /// Init overwrites this, and a bad value parses to 0; both 0 and 1 show an ad on every resume,
    /// since the check follows the increment.
    /// </summary>
    private int pauseCntMAX = 1;
    private bool initedTotalProdInter;
    private int tapCnt;
    /// <summary>
    /// Thresholds in file order; totalProdLv indexes the next one to reach and totalProdMax counts
    /// how many parsed.
    /// </summary>
    private double[] totalProdTarget;
    private int totalProdLv;
    private int totalProdMax;
    private int tap_interstitial_cnt = 50;
    private string careward_key = string.Empty;
    private string tapjoy_stage_cpe = string.Empty;
    /// <summary>
    /// InitTotalProdInter overwrites this with the filled-in path.
    /// </summary>
    private string PATH_MASTER_TOTAL_PROD_INTER = "{0}/{1}/{2}/MasterTotalProdInter.csv";

    public static AdManager ins = null;
    public static AdManager instance { get { return ins; } }

    private void Start()
    {
        // A second AdManager removes its whole GameObject and stops, so the first keeps its timers
        // and counters.
        if (ins == null)
        {
            ins = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = "AdManager";

        Screen.fullScreen = false;

        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        SM = ServerManager.instance;
        // Every Server.GetBind below needs server data, so this waits a frame at a time until it
        // is ready.
        while (!SM.isServerInited)
        {
            yield return null;
        }

        // An empty switching value counts as not yet loaded; the wait has no timeout.
        while (Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY) == string.Empty)
        {
            yield return null;
        }

        // A bad value becomes 0, and IUpdate then waits only its fixed one second between rolls.
        int.TryParse(Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY),out bannerAdSwitchingSeconds);

        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "admob")), out rateBannerAdMob);
        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "amoad")), out rateBannerAMoAd);
        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "amoad_webview")), out rateBannerAMoAdWebview);
        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "noah")), out rateBannerNoah);

        int.TryParse(Server.GetBind(PAUSE_CNT_KEY), out pauseCntMAX);

        //割合
        string[] parse = Server.GetBind(AI_RANGE_KEY).Split('|');
        // Split always returns at least one element, so this always holds; an empty setting gives
        // one zeroed pair, the range 0-0.
        if (1 <= parse.Length)
        {
            // Two slots per entry: '1-10|11-50' gives {1, 10, 11, 50}.
            autoProdRange = new int[parse.Length * 2];
            for (int i = 0; i < parse.Length; i++)
            {
                if (parse[i] == string.Empty)
                {
                    continue;
                }
                // An entry without '-' or with a non-number makes int.Parse throw, which stops
                // Init before the network waits and the start interstitial.
                var bounds = parse[i].Split('-');
                autoProdRange[i * 2] = int.Parse(bounds[0]);
                autoProdRange[i * 2 + 1] = int.Parse(bounds[1]);
            }
        }

        //CNT
        parse = Server.GetBind(AI_CNT_KEY).Split('|');
        if (1 <= parse.Length)
        {
            // autoProdCnt starts at zero; ShowAutoProdInter loops over its length and reads pairs
            // from autoProdRange, so both settings need the same number of entries.
            autoProdCnt = new int[parse.Length];
            autoProdCntMAX = new int[parse.Length];
            for (int i = 0; i < parse.Length; i++)
            {
                if (parse[i] == string.Empty)
                {
                    continue;
                }
                autoProdCntMAX[i] = int.Parse(parse[i]);
            }
        }

        // Banners and interstitials call these singletons directly, so all three must exist before
        // the first ad.
        while (AD_AdMob.ins == null)
        {
            Debug.Log("WAIT ADMOB INTER");
            yield return null;
        }

        while (AD_AMoAdManager.ins == null)
        {
            Debug.Log("WAIT AMOAD INTER");
            yield return null;
        }

        while (AD_NoahManager.instance == null)
        {
            Debug.Log("WAIT NOAH INTER");
            yield return null;
        }

        // isInited becomes true only when delayCallback runs: at once if ads are off or no network
        // is picked, otherwise when HideInterstitial runs.
        instance.ShowInterstitial("start_inter", () =>
        {
            isInited = true;
        });
        int.TryParse(Server.GetBind("tap_interstitial_cnt"),out tap_interstitial_cnt);
        careward_key = Server.GetBind("careward_key");
        tapjoy_stage_cpe = Server.GetBind("tapjoy_stage_cpe");
        // Never completes, because IUpdate loops forever.
        yield return StartCoroutine(IUpdate());
    }

    IEnumerator IUpdate()
    {
        var waitForOneSec = new WaitForSeconds(1f);
        // Built once, so a later server change to the seconds is not picked up.
        var waitForBannerAdSwitchingSec = new WaitForSeconds(bannerAdSwitchingSeconds);
        while (true)
        {
            // Each cycle is one second, one banner roll, then the switching delay.
            yield return waitForOneSec;
            yield return StartCoroutine(ShowBanner());
            yield return waitForBannerAdSwitchingSec;
        }
    }

    void Update()
    {
        if (!ServerManager.instance.isServerInited)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ServerManager.instance.ServerErrorDialog();
        }


        // When the countdown crosses zero, banners come back once; the timer then stays at or
        // below zero until the next DeactiveInterstitial.
        if (interDeactiveTimer > 0)
        {
            interDeactiveTimer -= Time.deltaTime;
            if (interDeactiveTimer <= 0)
            {
                ResumeShowingBanner();
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!ServerManager.instance.isServerInited)
        {
            return;
        }

        // Only resumes count: with pauseCntMAX 3, the third resume resets the count and shows
        // pause_inter.
        if (!pauseStatus)
        {
            pauseCnt++;
            if (pauseCntMAX <= pauseCnt)
            {
                pauseCnt = 0;
                ShowInterstitial("pause_inter");
            }
        }
    }

    /// <summary>
    /// NONE means no banner is recorded as showing; HideBanner resets to it.
    /// </summary>
    public enum BANNER_ID
    {
        NONE,
        ADMOB,
        AMOAD,
        AMOAD_WEBVIEW,
        NOAH
    }

    /// <summary>
    /// A Close message ends the interstitial and runs any waiting callback; other names are
    /// ignored.
    /// </summary>
    public void OnRecieve(string callFuncName, GameObject sender, string param)
    {
        if (callFuncName == "Close")
        {
            HideInterstitial();
        }
    }

    /// <summary>
    /// インタースティシャルを一定時間非表示にする
    /// </summary>
    /// <param name="interDeactiveTime">非表示する時間</param>
    public void DeactiveInterstitial(float interDeactiveTime = 1f)
    {
        // Banners stay hidden for the whole window; Update calls ResumeShowingBanner when it ends.
        PauseShowingBanner();
        interDeactiveTimer = interDeactiveTime;
    }


    /// <summary>
    /// Runs the stored callback at most once, clearing it after the call.
    /// </summary>
    public void DelayInterCallback()
    {
        if (delayCallback != null)
        {
            delayCallback();
            delayCallback = null;
        }
    }

    public void PauseShowingBanner()
    {
        // With isShowBanner false, ShowBanner returns at once, so IUpdate rolls do nothing until
        // ResumeShowingBanner.
        isShowBanner = false;
        StartCoroutine(HideBanner());
    }

    public void ResumeShowingBanner()
    {
        isShowBanner = true;
        // Rolls at once instead of waiting for the next IUpdate cycle; if a roll is already
        // running this one is skipped.
        StartCoroutine(ShowBanner());
    }

    private bool isShowBanner = true;
    /// <summary>
    /// Keeps the IUpdate loop and ResumeShowingBanner from running two rolls at the same time.
    /// </summary>
    private bool isBannerChangeTransaction = false;
    private float rateBannerAdMob = .0f;
    private float rateBannerAMoAd = .0f;
    private float rateBannerAMoAdWebview = .0f;
    private float rateBannerNoah = .0f;

    //バナー広告の切り替え秒数
    private int bannerAdSwitchingSeconds;

    //バナー広告切り替え用の変数
    BANNER_ID oldShowBannerID = BANNER_ID.NONE;
    BANNER_ID nowShowBannerID;

    /// <summary>
    /// Rolls one number over the total weight and walks cumulative bands in the order ADMOB, AMOAD,
    /// AMOAD_WEBVIEW, NOAH. With weights 50, 30, 20 and 0, a roll of 65 falls in AMOAD's band [50,
    /// 80). If that network is already showing nothing changes; otherwise the old banner is hidden
    /// first.
    /// </summary>
    public IEnumerator ShowBanner()
    {
        if (!isShowBanner)
        {
            yield break;
        }

        if (isBannerChangeTransaction)
        {
            yield break;
        }
        
        isBannerChangeTransaction = true;

        //特殊ケース
        
        bool ableShowNoahBanner = true;

        // While Noah is disconnected or hidden after a close, its weight leaves the total and the
        // roll is shared among the other three.
        if (AD_NoahManager.instance != null)
        {
            if (!AD_NoahManager.isConnected || AD_NoahManager.instance.isHideForClose)
            {
                ableShowNoahBanner = false;
            }
        }

        float totalRate = 0f;

        if (ableShowNoahBanner)
        {
            totalRate = rateBannerAdMob + rateBannerAMoAd + rateBannerAMoAdWebview + rateBannerNoah;
        }
        else
        {
            totalRate = rateBannerAdMob + rateBannerAMoAd + rateBannerAMoAdWebview;
        }


        //一通りの処理

        float rnd = UnityEngine.Random.Range(0, totalRate);

        //ADMOB
        float minRange = 0;
        float maxRange = rateBannerAdMob;

        // A zero total gives a roll of 0, which fits no band because this first test is strict and
        // the others need rnd below a max of 0, so nothing changes.
        if (minRange < rnd && rnd < maxRange)
        {
            nowShowBannerID = BANNER_ID.ADMOB;

            if (nowShowBannerID != oldShowBannerID)
            {
                // Waits for the old banner to go and for a further half second; HideBanner resets
                // oldShowBannerID to NONE before it is set here.
                yield return StartCoroutine(HideBanner());
                // A PauseShowingBanner during the wait ends the roll without showing a banner.
                if (!isShowBanner)
                {
                    isBannerChangeTransaction = false;
                    yield break;
                }

                oldShowBannerID = nowShowBannerID;

                yield return StartCoroutine(AD_AdMob.ins.ShowBanner());
            }
        }

        //AMOAD
        minRange = minRange + rateBannerAdMob;
        // Each band starts where the previous one ends, so the roll falls in at most one band.
        maxRange = maxRange + rateBannerAMoAd;
        if (minRange <= rnd && rnd < maxRange)
        {
            nowShowBannerID = BANNER_ID.AMOAD;

            if (nowShowBannerID != oldShowBannerID)
            {
                yield return StartCoroutine(HideBanner());
                if (!isShowBanner)
                {
                    isBannerChangeTransaction = false;
                    yield break;
                }

                oldShowBannerID = nowShowBannerID;

                yield return StartCoroutine(AD_AMoAdManager.ins.ShowBanner());
            }
        }

        //AMOAD WEBVIEW
        minRange = minRange + rateBannerAMoAd;
        maxRange = maxRange + rateBannerAMoAdWebview;
        if (minRange <= rnd && rnd < maxRange)
        {
            nowShowBannerID = BANNER_ID.AMOAD_WEBVIEW;

            if (nowShowBannerID != oldShowBannerID)
            {
                yield return StartCoroutine(HideBanner());
                if (!isShowBanner)
                {
                    isBannerChangeTransaction = false;
                    yield break;
                }

                oldShowBannerID = nowShowBannerID;
                yield return StartCoroutine(AD_AMoAdManager.ins.ShowWebviewBanner());
            }
        }
        
        //NOAH
        if (ableShowNoahBanner)
        {
            minRange = minRange + rateBannerAMoAdWebview;
            maxRange = maxRange + rateBannerNoah;
            if (minRange <= rnd && rnd < maxRange)
            {
                nowShowBannerID = BANNER_ID.NOAH;

                if (nowShowBannerID != oldShowBannerID)
                {
                    yield return StartCoroutine(HideBanner());
                    if (!isShowBanner)
                    {
                        isBannerChangeTransaction = false;
                        yield break;
                    }


                    oldShowBannerID = nowShowBannerID;
                    
                    // Unlike the other networks' banner coroutines, this call is not waited on.
                    AD_NoahManager.instance.ShowBanner();
                }
            }
        }

        // Cleared only after the whole roll, including any hide wait, has finished.
        isBannerChangeTransaction = false;
    }


    /// <summary>
    /// Returns early in this order: during the deactive window it only closes interstitials, which
    /// runs the callback; with admode_inter not 1, or with start ads off for start_inter, it runs
    /// the callback; while AD_AMoAdManager.targetSID is set it returns and the callback stays
    /// stored.
    /// </summary>
    public void ShowInterstitial(string interstitialType, System.Action callback = null)
    {
        if (callback != null)
        {
            // A null callback keeps an earlier one that has not run.
            delayCallback = callback;
        }

        if (interDeactiveTimer > 0f)
        {
            HideInterstitial();
            return;
        }

        //インターがでないようにするか
        if (Server.GetBind("admode_inter") != "1")
        {
            DelayInterCallback();
            return;
        }

        //起動時にインターがでないようにするか
        if (Server.GetBind("is_start_interstitial") == "0" && interstitialType == "start_inter")
        {
            DelayInterCallback();
            return;
        }

        if (AD_AMoAdManager.ins.targetSID != string.Empty)
        {
            return;
        }

        interstitial_type = interstitialType;
        
        // tap_inter becomes tap in the rate key.
        string rateKey = this.interstitial_type.Replace("_inter", string.Empty);


        float rateAdMobInter = 0;
        float rateAMoAdInter = 0;
        float rateAMoAdWebviewInter = 0;
        float rateChartboostInter = 0;

        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, rateKey, "admob")), out rateAdMobInter);
        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, rateKey, "amoad")), out rateAMoAdInter);
        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, rateKey, "amoad_webview")), out rateAMoAdWebviewInter);
        // The fourth weight, kept in rateChartboostInter, is read under the chartboost name and selects
        // AD_Chartboost below.
        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, rateKey, "chartboost")), out rateChartboostInter);

        // Weights 40, 20, 0 and 40 give a roll over [0, 100]: 30 picks AD_AdMob, 50 AMoAd, 70
        // AD_Chartboost. A total of 0 gives a roll of 0, which falls to the final else.
        float rnd = UnityEngine.Random.Range(0, rateAdMobInter + rateAMoAdInter + rateAMoAdWebviewInter + rateChartboostInter);

        // Every path from here starts the one-second window that hides banners and blocks further
        // interstitials.
        DeactiveInterstitial();
        if (0 < rnd && rnd < rateAdMobInter)
        {
            Debug.Log("admob inter");
            
            StartCoroutine(AD_AdMob.ins.ShowInterstitial());

        }
        else if (rateAdMobInter <= rnd && rnd < rateAdMobInter + rateAMoAdInter)
        {
            Debug.Log("amoad inter");
            // For this network the callback runs at once instead of waiting for Close.
            DelayInterCallback();
            StartCoroutine(AD_AMoAdManager.ins.ShowInterstitial());
        }
        else if (rateAdMobInter + rateAMoAdInter <= rnd && rnd < rateAdMobInter + rateAMoAdInter + rateAMoAdWebviewInter)
        {
            Debug.Log("amoad webview inter");

            StartCoroutine(AD_AMoAdManager.ins.ShowWebviewInterstitial());
        }
        else if (rateAdMobInter + rateAMoAdInter + rateAMoAdWebviewInter <= rnd && rnd < rateAdMobInter + rateAMoAdInter + rateAMoAdWebviewInter + rateChartboostInter)
        {
            Debug.Log("chartboost inter");

            StartCoroutine(AD_Chartboost.instance.ShowInterstitial());
        }
        else
        {
            DelayInterCallback();
        }
    }

    /// <summary>
    /// Always uses AD_Chartboost, without the rate, admode or deactive checks that ShowInterstitial
    /// makes.
    /// </summary>
    public void ShowRewardVideo()
    {
         Debug.Log("chartboost reward video");

         StartCoroutine(AD_Chartboost.instance.ShowRewardVideo());

    }

    /// <summary>
    /// Only the ADMOB and NOAH managers are waited on until they report hidden; the other two get
    /// just the fixed half second.
    /// </summary>
    public IEnumerator HideBanner()
    {
        if (oldShowBannerID == BANNER_ID.NONE)
        {
            yield break;
        }
        
        if (oldShowBannerID == BANNER_ID.ADMOB)
        {
            if (AD_AdMob.ins != null)
            {
                AD_AdMob.ins.HideBanner();
                while(AD_AdMob.ins.isBannerShow)
                {
                    yield return null;
                }
            }
        }
        else if (oldShowBannerID == BANNER_ID.AMOAD)
        {
            if (AD_AMoAdManager.ins != null)
            {
                AD_AMoAdManager.ins.HideBanner();
            }
        }
        else if (oldShowBannerID == BANNER_ID.AMOAD_WEBVIEW)
        {
            if (AD_AMoAdManager.ins != null)
            {
                AD_AMoAdManager.ins.HideWebviewBanner();
            }
        }
        else if (oldShowBannerID == BANNER_ID.NOAH)
        {
            if (AD_NoahManager.instance != null)
            {
                AD_NoahManager.instance.HideBanner();
                while(AD_NoahManager.instance.isShowingBanner)
                {
                    yield return null;
                }
            }
        }

        // Because the ID is NONE after this, the next roll shows a network again even if it picks
        // the one that was hidden.
        yield return new WaitForSeconds(0.5f);

        oldShowBannerID = BANNER_ID.NONE;
    }

    /// <summary>
    /// Runs the callback first, then asks each available network to close, so it runs the callback
    /// even when no ad is open.
    /// </summary>
    public void HideInterstitial()
    {
        DelayInterCallback();
        if (AD_AdMob.ins != null)
        {
            AD_AdMob.ins.HideInterstitial();
        }

        if (AD_AMoAdManager.ins != null)
        {
            AD_AMoAdManager.ins.HideWebviewInterstitial();
        }

        if (AD_AMoAdManager.ins != null)
        {
            AD_AMoAdManager.ins.HideInterstitial();
        }
    }

    /// <summary>
    /// Counts a hit for the first range that holds n, bounds included. With ranges 1-10 and 11-50
    /// and counts 3 and 5, n = 12 counts toward the second range, and every fifth such hit shows
    /// autoprod_inter; an n outside every range is ignored.
    /// </summary>
    public void ShowAutoProdInter(int n)
    {
        for (int i = 0; i < autoProdCnt.Length; i++)
        {
            if (autoProdRange[i * 2] <= n && n <= autoProdRange[i * 2 + 1])
            {
                autoProdCnt[i]++;
                if (autoProdCntMAX[i] <= autoProdCnt[i])
                {
                    autoProdCnt[i] = 0;
                    ShowInterstitial("autoprod_inter");
                }
                return;
            }
        }
    }

    //プロダクションの量に応じてインターをだす

    private double totalProdOld = 0;

    /// <summary>
    /// Loads comma-separated thresholds, skipping non-numbers without leaving gaps, and sets
    /// totalProdLv past the last threshold x already reaches, so milestones passed before the load
    /// never fire. For '100,500,2000' and x = 600 the level is 2 and the max is 3.
    /// </summary>
    private IEnumerator InitTotalProdInter(double x)
    {
        PATH_MASTER_TOTAL_PROD_INTER = string.Format(PATH_MASTER_TOTAL_PROD_INTER, Server.APP_ROOT, User.languageDir, "CSVAndroid");
        using (WWW www = new WWW(PATH_MASTER_TOTAL_PROD_INTER))
        {
            yield return www;
            // On a load error totalProdTarget stays null; because initedTotalProdInter is already
            // true, no later call loads again.
            if (www.error != null)
            {
                Debug.LogError(PATH_MASTER_TOTAL_PROD_INTER + ":" + www.error);
                ServerManager.instance.ServerErrorDialog();
                yield break;
            }

            var splits = www.text.Split(new char[] { ',' });

            // Sized for every field, but only the first cnt entries are used.
            totalProdTarget = new double[splits.Length];
            int cnt = 0;

            for (int i = 0; i < splits.Length; i++)
            {
                if (double.TryParse(splits[i], out totalProdTarget[cnt]))
                {
                    if (x >= totalProdTarget[cnt])
                    {
                        totalProdLv = cnt + 1;
                    }
                    cnt++;
                }
            }

            totalProdMax = cnt;
        }
    }

    /// <summary>
    /// The first call only starts the load and returns while totalProdTarget is null. Later calls
    /// advance at most one level each: at level 2 of '100,500,2000', x = 2500 fires once and
    /// reaches level 3, the max.
    /// </summary>
    public void ShowTotalProdInter(double x)
    {
        // Returns without advancing the level, so the same threshold is checked again on the next
        // call.
        if (interDeactiveTimer > 0f || Server.GetBind("admode_inter") != "1")
        {
            return;
        }

        if (!initedTotalProdInter)
        {
            initedTotalProdInter = true;
            StartCoroutine(InitTotalProdInter(x));
        }

        if (totalProdTarget == null)
        {
            return;
        }

        if (totalProdLv < totalProdMax && x >= totalProdTarget[totalProdLv])
        {
            // Kept for GetTotalProdAfterShowInter, which rounds it down.
            totalProdOld = totalProdTarget[totalProdLv];
            totalProdLv++;
            ShowInterstitial("total_prod_inter", OnShowTotalProdInter);
        }
    }

    public double GetTotalProdAfterShowInter()
    {
        return Math.Floor(totalProdOld);
    }

    /// <summary>
    /// Each call counts one tap; reaching tap_interstitial_cnt resets the count and calls
    /// ShowInterstitial, even if that shows nothing.
    /// </summary>
    public void ShowInterTap()
    {
        tapCnt++;
        Debug.Log("TAP:" + tapCnt + ">=" + tap_interstitial_cnt);
        if (tapCnt >= tap_interstitial_cnt)
        {
            tapCnt = 0;
            ShowInterstitial("tap_inter");
        }
    }

    /// <summary>
    /// キャンペーン用の完了したタイミングを知らせる
    /// 各設定の有効化はクライアントで設定
    /// </summary>
    /// <param name="key">キー付きで呼ぶ</param>
    public void CheckCampaignPoint(string key)
    {
        // The two campaigns are checked independently, so one key notifies both when both flags
        // are 1 and both stored keys match it.
        if(Server.GetBind("is_careward_cpa") == "1")
        {
            Debug.Log("CAR:" + careward_key + "=" + key);
            if (careward_key == key)
            {
                AD_IGAWorks.instance.FirstTimeExperience("NotifyPid");
            }
        }


        if(Server.GetBind("is_tapjoy_cpe") == "1")
        {
            Debug.Log("TAPJOY:" + tapjoy_stage_cpe + "=" + key);
            if (tapjoy_stage_cpe == key)
            {
                TapjoyLib.instance.NotifyPid(Server.GetBind("tapjoy_stage_cpe_id"));
            }
        }
    }
}
