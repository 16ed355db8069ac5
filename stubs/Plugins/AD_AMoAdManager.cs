/*
 * Stand-in for the AMoAd ad network manager (banner, webview banner, interstitial and webview
 * interstitial) that ManagerManager creates and AdManager drives. It reports inited in Start,
 * tracks what is showing (targetSID names the interstitial spot on screen) and prints it; an
 * interstitial it shows is closed again shortly after, which it tells AdManager with "Close".
 */
using UnityEngine;
using System.Collections;

public class AD_AMoAdManager : MonoBehaviour
{
	private const float CLOSE_TIME = 0.5f;

	public static AD_AMoAdManager ins = null;

	public bool isInited = false;
	public GameObject indicator;
	public string targetSID = string.Empty;
	bool isBannerShow;
	bool isWebviewBannerShow;

	void Awake()
	{
		if (ins != null)
		{
			Destroy(gameObject);
			return;
		}
		ins = this;
		DontDestroyOnLoad(gameObject);
		gameObject.name = GetType().ToString();
	}

	void Start()
	{
		isInited = true;
		Debug.Log("AMoAd: inited");
	}

	public IEnumerator ShowBanner()
	{
		isBannerShow = true;
		Debug.Log("AMoAd: show banner");
		yield break;
	}

	public void HideBanner()
	{
		if (isBannerShow) Debug.Log("AMoAd: hide banner");
		isBannerShow = false;
	}

	public IEnumerator ShowWebviewBanner()
	{
		isWebviewBannerShow = true;
		Debug.Log("AMoAd: show webview banner");
		yield break;
	}

	public void HideWebviewBanner()
	{
		if (isWebviewBannerShow) Debug.Log("AMoAd: hide webview banner");
		isWebviewBannerShow = false;
	}

	public IEnumerator ShowInterstitial()
	{
		return Interstitial("interstitial");
	}

	public void HideInterstitial()
	{
		Hide("interstitial");
	}

	public IEnumerator ShowWebviewInterstitial()
	{
		return Interstitial("webview_interstitial");
	}

	public void HideWebviewInterstitial()
	{
		Hide("webview_interstitial");
	}

	IEnumerator Interstitial(string sid)
	{
		targetSID = sid;
		Debug.Log("AMoAd: show " + sid);
		//しばらくすると閉じられる
		yield return new WaitForSeconds(CLOSE_TIME);
		if (targetSID == sid)
		{
			AdManager.ins.OnRecieve("Close", gameObject, string.Empty);
		}
	}

	void Hide(string sid)
	{
		if (targetSID != sid) return;
		Debug.Log("AMoAd: close " + sid);
		targetSID = string.Empty;
	}
}
