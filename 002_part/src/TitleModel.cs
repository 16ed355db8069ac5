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
        OnDownloadSuccess = null;
        OnDownloadFailed = null;
    }

    private void DownloadGameData() {

    }

	IEnumerator Init() {
        yield return null;
        isInited = true;
    }

}
