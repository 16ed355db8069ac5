/*
 * Stand-in for the Tapjoy plug-in wrapper (TapjoyLib) that FreePopup, InputManager, BackGroundManager
 * and AdManager call: offer wall, tap point query and the campaign (pid) notice. It prints what it does.
 */
using UnityEngine;

public class TapjoyLib : MonoBehaviour
{
	public static TapjoyLib instance = null;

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

	public void GetShowOffers()
	{
		Debug.Log("Tapjoy: show offer wall");
	}

	public void GetTapPoints()
	{
		Debug.Log("Tapjoy: get tap points");
	}

	public void NotifyPid(string pid)
	{
		Debug.Log("Tapjoy: notify pid " + pid);
	}
}
