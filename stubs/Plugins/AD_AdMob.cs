/*
 * Stand-in for the AdMob ad network manager (banner and interstitial) that ManagerManager creates
 * and AdManager drives. It reports inited in Start, tracks what is showing and prints it; an
 * interstitial it shows is closed again shortly after, which it tells AdManager with "Close".
 */
using UnityEngine;
using System.Collections;

public class AD_AdMob : MonoBehaviour
{
	private const float CLOSE_TIME = 0.5f;

	public static AD_AdMob ins = null;

	public bool isInited = false;
	public bool isBannerShow = false;
	bool isInterstitialShow;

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
		Debug.Log("AdMob: inited");
	}

	public IEnumerator ShowBanner()
	{
		isBannerShow = true;
		Debug.Log("AdMob: show banner");
		yield break;
	}

	public void HideBanner()
	{
		if (isBannerShow) Debug.Log("AdMob: hide banner");
		isBannerShow = false;
	}

	public IEnumerator ShowInterstitial()
	{
		isInterstitialShow = true;
		Debug.Log("AdMob: show interstitial");
		//しばらくすると閉じられる
		yield return new WaitForSeconds(CLOSE_TIME);
		if (isInterstitialShow)
		{
			AdManager.ins.OnRecieve("Close", gameObject, string.Empty);
		}
	}

	public void HideInterstitial()
	{
		if (isInterstitialShow) Debug.Log("AdMob: close interstitial");
		isInterstitialShow = false;
	}
}
