/*
 * Reports readiness through isInited once the server manager is ready and three archives are
 * downloaded. Start waits in 0.1-second steps for ServerManager to exist and finish its setup,
 * then runs Init, which downloads the icon, item_popup and se zips one after another before
 * setting isInited. The success callback built in Awake parses a 'prefix|json' response and also
 * sets isInited.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TitleModel : MonoBehaviour {

    static public string TITLE_MODEL_URL = "http://apps.example/spapp_gp/cardapp/Model/TitleModel.php";

    public bool isInited = false;
    private System.Action<string> OnDownloadSuccess = null;
    private System.Action<string> OnDownloadFailed = null;

    void Awake() {
        OnDownloadSuccess = delegate (string res) {
            // Splits at the first '|' only, so the JSON part may itself contain '|'.
            string[] wres = res.Split("|".ToCharArray(), 2);
            var json = MiniJSON.Json.Deserialize(wres[1]) as Dictionary<string, object>;
            isInited = true;
        };
        OnDownloadFailed = delegate (string res) {
        };
    }

	IEnumerator Start () {

        isInited = false;

        while (ServerManager.instance == null) {
            yield return new WaitForSeconds(0.1f);
        }
        while (ServerManager.instance.isServerInited == false) {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine( Init() );
	}

    void OnDisable() {
        // Callbacks are dropped on disable so they are not kept past this component's active life.
        OnDownloadSuccess = null;
        OnDownloadFailed = null;
    }

    // アイコン・アイテム画像・効果音を端末に落とす(展開済みなら取り直さない)
    private IEnumerator DownloadGameData() {
        string[] files = { "icon.zip", "item_popup.zip", "se.zip" };
        foreach (string file in files) {
            ServerManager.instance.Download(VelriNex.Server.AMS_DOWNLOAD, file, "zip", 0f);
            // Each download is awaited while ServerManager.status stays 1, so files are fetched
            // one at a time.
            while (ServerManager.instance.status == 1) {
                yield return null;
            }
        }
    }

	IEnumerator Init() {
        yield return null;
        yield return StartCoroutine( DownloadGameData() );
        isInited = true;
    }

}
