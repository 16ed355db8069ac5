/*
 * Stand-in for the Noah ad network manager (banner and offer wall) that ManagerManager creates and
 * AdManager, FreePopup, FreeButtonSingle/Double and InputManager call, and for the Noah SDK's
 * namespace com.noah.sdk that InputManager names. It connects in Start, tracks its banner and
 * prints what it shows.
 */
using UnityEngine;

public class AD_NoahManager : MonoBehaviour
{
	public static AD_NoahManager instance = null;
	public static bool isConnected = false;

	public bool isHideForClose = false;
	public bool isShowingBanner = false;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		gameObject.name = GetType().ToString();
	}

	void Start()
	{
		isConnected = true;
		Debug.Log("Noah: connected");
	}

	public void ShowBanner()
	{
		isShowingBanner = true;
		Debug.Log("Noah: show banner");
	}

	public void HideBanner()
	{
		if (isShowingBanner) Debug.Log("Noah: hide banner");
		isShowingBanner = false;
	}

	public bool IsOpenWallCheck()
	{
		return isConnected;
	}

	public void OpenWall()
	{
		Debug.Log("Noah: open offer wall");
	}
}

namespace com.noah.sdk
{
	//InputManager が using するだけ
	class Noah { }
}
