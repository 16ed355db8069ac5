/*
 * Opens the reward wall page in a WebViewObject over the game and closes it again, keeping one
 * instance across scenes. OnOpen pauses AdManager banners, builds a SHA-1 hex digest of the device
 * id joined with the server's API key, shows Obj_BackApp and loads the page. OnClose, and sending
 * the app to the background, report 'car' through ServerManager.ChipAPI, hide Obj_BackApp and
 * destroy the view; banners resume only when the app returns to the foreground.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using VelriNex;

public class CARewardManager: MonoBehaviour
{
    /// <summary>
    /// After Destroy, Unity's null check treats webView as null, so OnOpen can create a new view.
    /// </summary>
    private WebViewObject webView;
    public GameObject Obj_BackApp;
    private string objectName = "CARewardManager";

    private static Action<string> ct;
    private static Action<bool> cu;
    private static Action<bool> cw;
    private void Start()
    {
        // A second instance destroys its GameObject, so only the first handles open and close.
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = objectName;

        Obj_BackApp.SetActive(false);
    }

    public static CARewardManager instance = null;

    public void OnOpen()
    {
        //ポイントはだしましたフラグを立てる
        PlayerPrefs.SetInt("car", 1);

        // The 'car' flag is set even when a view is already open and the method returns here.
        if (webView != null)
            return;

        if(AdManager.ins != null)
        {
            AdManager.ins.PauseShowingBanner();
        }


        string URL_HTTP = "http://";
        string URL_ROOT = "car.mobadme.jp";
        string URL_DIR = "/spg/spnew/";

        string SID = Server.GetBind("careward_mediaid");
        string MEDID = "YOUR_MEDIA_ID";
        string API = Server.GetBind("careward_api_key");
        string ID = SystemInfo.deviceUniqueIdentifier;
        // Each of the 20 digest bytes becomes two lowercase hex digits, giving a 40-character
        // crypt value.
        SHA1 sha1 = new SHA1CryptoServiceProvider();
        UTF8Encoding enc =  new UTF8Encoding();

        byte[] bytes_sha1_in = sha1.ComputeHash(enc.GetBytes(ID + API));

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < bytes_sha1_in.Length; i++)
        {
            sb.Append(string.Format("{0,0:x2}" , bytes_sha1_in[i]));
        }
        string CRYPT = sb.ToString();

        Obj_BackApp.SetActive(true);

        webView = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        DontDestroyOnLoad(webView);

        // Messages from the page are ignored.
        webView.Init((string msg) =>
        {
            return;
        } , false, null);

        webView.SetVisibility(true);
        webView.SetMargins(0, 80, 0, 0);
        webView.LoadURL(URL_HTTP + URL_ROOT + URL_DIR + MEDID + "/" + SID + "/index.php?user_id=" + ID + "&crypt=" + CRYPT , "ca");
    }

    public void OnClose()
    {
        // The ChipAPI result is ignored, and banners are not resumed here.
        ServerManager.instance.ChipAPI("car", 0, (bool res) =>
        {
            return;
        });

        Obj_BackApp.SetActive(false);
        if (webView != null)
        {
            Destroy(webView.gameObject);
        }
    }

    /// <summary>
    /// Going to the background closes the view like OnClose but reports only if a view was open;
    /// returning always resumes AdManager banners, whether or not a view was open.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            Obj_BackApp.SetActive(false);
            if (webView != null)
            {
                ServerManager.instance.ChipAPI("car", 0, (bool res) =>
                {
                    return;
                });

                Destroy(webView.gameObject);
            }
        }
        else
        {
            if(AdManager.ins!= null)
            {
                AdManager.ins.ResumeShowingBanner();
            }
        }

    }
}
