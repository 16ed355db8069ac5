/*
 * Wraps the Adbrix Android plugin in a single persistent object. Start initializes the plugin,
 * starts the application and session, sets inited and records a first-time experience, while app
 * pause and resume end and restart the session.
 */
using UnityEngine;
using IgaworksUnityAOS;

public class AD_IGAWorks : MonoBehaviour
{
	public bool inited;

	string appkeyIOS = "YOUR_APP_KEY";
	string seckeyIOS = "YOUR_SECRET_KEY";

	string objectName = "AD_IGAWorks";

	public static AD_IGAWorks instance = null;

	/// <summary>
	/// Only logs a warning before Start has set inited. Otherwise it records the key as both a
	/// first-time experience and a retention event.
	/// </summary>
	public void FirstTimeExperience( string key )
	{
		if( !inited )
		{
			Debug.Log ("<color=#FF0000>AD_IGAWorksが初期化される前に呼び出している.</color>");
			return;
		}

		Debug.Log( "IGA FirstTimeExperience:" + key );
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience( key );
		IgaworksUnityPluginAOS.Adbrix.retention( key );
	}

	public void EndSession()
	{
		IgaworksUnityPluginAOS.Common.endSession();
	}

	public void StartSession()
	{
		IgaworksUnityPluginAOS.Common.startSession();
	}

	// Use this for initialization
	void Awake () {
		// Duplicates destroy themselves, so only the first instance persists across scenes.
		if (instance == null) {
			instance = this;

			DontDestroyOnLoad( gameObject );
		} else {
			Destroy( gameObject );

			return;
		}

		gameObject.name = objectName;
	}

	void Start ()
	{
		IgaworksUnityPluginAOS.InitPlugin ();

		IgaworksUnityPluginAOS.Common.startApplication ();
		IgaworksUnityPluginAOS.Common.startSession ();

		inited = true;

		FirstTimeExperience( "FirstTimeExperience" );
	}

	//MonoBehaviourを継承してないRecharge.csではDestroyOnLoadに登録できないので,MonoBehaviourを継承したクラスからフォアグラウンド/バックグラウンド処理を行う.
	private void OnApplicationPause(bool pauseStatus)
	{
		// Ignores pause events that arrive before Start has initialized the plugin.
		if( !inited )
			return;

		Debug.Log ("OnApplicationPause > pauseStatus : " + pauseStatus);
		if ( pauseStatus ) {
			// background
			IgaworksUnityPluginAOS.Common.endSession();
		}else{
			// foreground
			IgaworksUnityPluginAOS.Common.startSession ();
		}
	}
}
