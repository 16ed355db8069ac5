/*
 * Sets up this device's login identity and reports an advertising tracking ID to the server. Awake
 * makes the first instance a persistent singleton, derives the base credentials from the device
 * identifier and fills the API URLs with the server root. On Android it reads the advertising ID
 * through Java calls; other platforms receive it through OnGetIDFA. Update waits until a tracking
 * ID and the server manager's time both exist, then sends one tracking call. The form builders
 * pack credentials into the fields the APIs read, and ShowResultDialog turns a numeric result code
 * into a message dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using VelriNex;

public class IDManager : MonoBehaviour
{
    /// <summary>
    /// Values match the codes ShowResultDialog compares as strings, 100 through 108.
    /// </summary>
    public enum RESULT_CODE
    {
        LOGIN_SUCCESS = 100,
        FIRST_SYLARIA_APP = 101,
        FIRST_GAMECODE_APP = 102,
        FIRST_ID_APP = 103,
        DUPLICATE_IDTYPE = 104,
        DUPLICATE_ID = 105,
        ASSOCIATE_SUCCESS = 106,
        MIGRATION_SUCCESS = 107,
        DELETE_SUCCESS = 108,

    }

    /// <summary>
    /// Sent cast to int in the id_type fields, so NONE is 0, DEVICE_ID 1 and CODE_ID 5.
    /// </summary>
    public enum ID_TYPE
    {
        NONE,
        DEVICE_ID,
        FACEBOOK_ID,
        GOOGLEPLAY_ID,
        GAMECENTER_ID,
        CODE_ID,
    }

    private Action<string> OnLoginSuccess;
    private Action<string> OnLoginFailed;
    private Action<string> OnAssociateSuccess;
    private Action<string> OnAssociateFailed;
    private Action<string> OnMigrationSuccess;
    private Action<string> OnMigrationFailed;
    private Action<string> OnDataInitSuccess;
    private Action<string> OnDataInitFailed;

    public static IDManager instance;
    public bool isAutoGooglePlayAssociate;
    public bool isAutoGameCenterAssociate;
    public bool isAutoFacebookAssociate = true;
    public string deviceID = string.Empty;

    public string socialID = string.Empty;
    public string facebookID = string.Empty;

    public bool successedDeviceLogin;
    public bool successedGooglePlayLogin;
    public bool successedGameCenterLogin;
    public bool successedFacebookLogin;
    public bool isLoadedFacebookFriends = false;

    public string migrateID = string.Empty;

    public ID_TYPE baseIDType;
    public string socialName = string.Empty;

    public string facebookName = string.Empty;

    /// <summary>
    /// Base credentials come from the device in Awake; the update fields below describe a second
    /// identity that GetFormUpdateAndBase sends alongside them.
    /// </summary>
    public string baseMediaID = string.Empty;
    public string basePass = string.Empty;
    public string baseKey = string.Empty;
    public ID_TYPE updateIDType;
    public string updateMediaID = string.Empty;
    public string updatePass = string.Empty;
    public string updateKey = string.Empty;
    public bool limitAdvertising;
    public string trackingID = string.Empty;

    /// <summary>
    /// Latch that keeps Update from sending the tracking call more than once per instance.
    /// </summary>
    public bool isOtherGetID = false;

    /// <summary>
    /// Templates until Awake replaces {0} with the server root, e.g. "{0}/API/login.php" becomes
    /// root + "/API/login.php"; formatting again changes nothing, as no placeholder remains.
    /// </summary>
    public static string LOGIN_API_URL = "{0}/API/login.php";
    public static string MIGRATION_API_URL = "{0}/API/migration.php";
    public static string ASSOCIATE_API_URL = "{0}/API/associate.php";
    public static string DATAINIT_API_URL = "{0}/API/data_init.php";

    /// <summary>
    /// Last code parsed by ShowResultDialog, or 0 when the code is not a number.
    /// </summary>
    private int httpStatusCode;


    /// <summary>
    /// Setting the ID here lets Update send the tracking call.
    /// </summary>
    public void OnGetIDFA(string id)
    {
        trackingID = id;
    }


    void Awake()
    {

        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        this.gameObject.name = this.GetType().ToString();
        baseIDType = ID_TYPE.DEVICE_ID;
        // The pass is the device identifier encrypted with the server manager's key and IV.
        baseMediaID = SystemInfo.deviceUniqueIdentifier;
        basePass = ServerManager.EncryptRJ256(ServerManager.sKey, ServerManager.sIV, baseMediaID);

        LOGIN_API_URL = string.Format(LOGIN_API_URL, VelriNex.Server.APP_ROOT);
        MIGRATION_API_URL = string.Format(MIGRATION_API_URL, VelriNex.Server.APP_ROOT);
        ASSOCIATE_API_URL = string.Format(ASSOCIATE_API_URL, VelriNex.Server.APP_ROOT);
        DATAINIT_API_URL = string.Format(DATAINIT_API_URL, VelriNex.Server.APP_ROOT);


        OnLoginSuccess = delegate (string res)
        {
            Debug.Log(res);
        };
        OnLoginFailed = delegate (string res)
        {
            Debug.Log(res);
        };

        // Android 以外では広告IDは OnGetIDFA で届く
        if (Application.platform != RuntimePlatform.Android)
        {
            StartCoroutine(Init());
            return;
        }

        // Gets the current activity and asks the advertising ID client for the ID and the
        // limit-tracking flag, synchronously inside Awake.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass adId = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");


        AndroidJavaObject info = adId.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", jo);

        trackingID = info.Call<string>("getId").ToString();
        limitAdvertising = info.Call<bool>("isLimitAdTrackingEnabled");

        StartCoroutine(Init());
    }

    /// <summary>
    /// Polls once per frame and ends as soon as DownloadManager has registered its instance.
    /// </summary>
    IEnumerator Init()
    {
        while (DownloadManager.instance == null)
        {
            yield return null;
        }
    }

    void Update()
    {
        if (trackingID != string.Empty && isOtherGetID == false)
        {
            // The tracking call waits for the server manager and its time, so an ID arriving early
            // is sent on a later frame.
            if (ServerManager.instance != null && ServerManager.instance.time != null)
            {
                isOtherGetID = true;
                Debug.Log("TrackingID:" + trackingID);

                ServerManager.instance.ChipAPI("tracking", 0, delegate(bool res) { });
            }

        }


    }

    /// <summary>
    /// Sends only the base identity; param1 carries the OS string and param2 and param3 are empty.
    /// </summary>
    WWWForm GetFormBaseOnly()
    {
        var form = new WWWForm();
        form.AddField("id_type", (int)baseIDType);
        form.AddField("mid", baseMediaID);
        form.AddField("pass", basePass);
        form.AddField("param1", "" + SystemInfo.operatingSystem);
        form.AddField("param2", "");
        form.AddField("param3", "");
        return form;
    }

    /// <summary>
    /// The update identity takes the plain field names and the base identity the base_ names, so
    /// one request carries both.
    /// </summary>
    WWWForm GetFormUpdateAndBase()
    {
        var form = new WWWForm();
        form.AddField("id_type", (int)updateIDType);
        form.AddField("mid", updateMediaID);
        form.AddField("pass", updatePass);
        form.AddField("param1", "" + SystemInfo.operatingSystem);
        form.AddField("param2", "");
        form.AddField("param3", "");

        form.AddField("base_id_type", (int)baseIDType);
        form.AddField("base_mid", baseMediaID);
        form.AddField("base_pass", basePass);

        return form;
    }

    /// <summary>
    /// Codes outside 100 to 108 show no dialog but are still parsed below.
    /// </summary>
    void ShowResultDialog(string code)
    {
        switch (code)
        {
            case "100":
                DialogManager.instance.ShowSubmitDialog("ログイン完了", delegate (bool res) { });
                break;

            case "101":
                DialogManager.instance.ShowSubmitDialog("SylaRiaID発行してログイン", delegate (bool res) { });
                break;

            case "102":
                DialogManager.instance.ShowSubmitDialog("このアプリに初ログイン", delegate (bool res) { });
                break;

            case "103":
                DialogManager.instance.ShowSubmitDialog("初ログインではないが、MIDがないため登録", delegate (bool res) { });
                break;

            case "104":
                DialogManager.instance.ShowSubmitDialog("同じIDTypeでMIDがすでに登録されている", delegate (bool res) { });
                break;

            case "105":
                DialogManager.instance.ShowSubmitDialog("MIDがすでにSylaRiaIDに紐付かれている", delegate (bool res) { });
                break;

            case "106":
                DialogManager.instance.ShowSubmitDialog("SylaRiaIDとMIDを紐付けた", delegate (bool res) { });
                break;

            case "107":
                DialogManager.instance.ShowSubmitDialog("SylaRiaIDがデータ移行済み。", delegate (bool res) { });
                break;

            case "108":
                DialogManager.instance.ShowSubmitDialog("このアプリに残っているデータを初期化しました", delegate (bool res) { });
                break;
        }

        int.TryParse(code, out httpStatusCode);
    }

    /// <summary>
    /// Each key is the media ID and pass concatenated.
    /// </summary>
    string GetKeyBase()
    {
        return baseMediaID + basePass;
    }

    string GetKeyUpdate()
    {
        return updateMediaID + updatePass;
    }
}
