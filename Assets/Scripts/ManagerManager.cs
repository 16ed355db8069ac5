/*
 * Bootstraps the game's persistent singleton managers under one object that survives scene loads.
 * Awake creates the managers that must exist at once, each on its own child GameObject and only
 * while that type's static instance is still null. It then adds camera helpers to the main camera
 * and instantiates two prefabs from Resources. Start continues as a coroutine that adds the
 * remaining managers one by one with short pauses, and for three ad components it polls their
 * isInited flag before going on. isInitedAllManager turns true only after the last manager is
 * added, so other code can wait on it.
 */
using UnityEngine;
using System.Collections;

public class ManagerManager : MonoBehaviour {

	private const float WAIT_TIME = 0.05f;

	public bool isInitedAllManager = false;

	public static ManagerManager instance = null;
	/// <summary>
	/// A second ManagerManager destroys itself before creating anything, so the managers are not
	/// created twice.
	/// </summary>
	void Awake(){
		if (ManagerManager.instance != null){
			Destroy(gameObject);
			return;
		}
		ManagerManager.instance = this;
		DontDestroyOnLoad (this.gameObject);
		this.gameObject.name = GetType().ToString();

		GameObject obj;

		//DialogManager
		if (DialogManager.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<DialogManager>();
		}

		//ServerManager
		if (ServerManager.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<ServerManager>();
		}

		//AD_Chartboost
		if (AD_Chartboost.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<AD_Chartboost>();
		}

		//AD_NoahManager
		if (AD_NoahManager.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<AD_NoahManager>();
		}

		//CameraUtility & ScreenShotCamera
		obj = GameObject.FindGameObjectWithTag("MainCamera");
		// Requires an object tagged MainCamera in the first scene. The helpers are added only if
		// they are missing.
		if (obj.GetComponent<CameraUtility>()==null){
			obj.AddComponent<CameraUtility>();
		}
		if (obj.GetComponent<ScreenShotCamera>()==null){
			obj.AddComponent<ScreenShotCamera>();
		}


		//SubCamera
		obj = (GameObject)Instantiate(Resources.Load("Prefab/ManagerManager/SubCamera"));
		obj.transform.SetParent (this.transform);
		obj.name = "SubCamera";

		//CoverManager
		obj = (GameObject)Instantiate(Resources.Load("Prefab/ManagerManager/CoverManager"));
		obj.transform.SetParent (this.transform);
		obj.name = "CoverManager";

	}





	IEnumerator Start(){
		GameObject obj;
		
		
		//InputManager2
		if (InputManager2.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<InputManager2>();
		}
		
		// Each 0.05 s pause spreads creation over several frames in this fixed order.
		yield return new WaitForSeconds(WAIT_TIME);
		
		//SNSManager
		if (SNSManager.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<SNSManager>();
		}
		
		yield return new WaitForSeconds(WAIT_TIME);



		//ReviewManager
		if (ReviewManager.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<ReviewManager>();
		}

		yield return new WaitForSeconds(WAIT_TIME);



		//AD_AdMob
		if (AD_AdMob.ins == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			AD_AdMob admob = obj.AddComponent<AD_AdMob>();
			// Holds back the rest of the sequence until the component reports ready. If it never
			// does, isInitedAllManager stays false.
			while (!admob.isInited){
				yield return new WaitForSeconds(WAIT_TIME);
			}
		}
		
		//AMoAdManager
		if (AD_AMoAdManager.ins == null){
			//AMoAdIndicatorを作る
			GameObject indicator = (GameObject)Instantiate(Resources.Load("Prefab/ManagerManager/AMoAdIndicator"));
			
			//GameObjectをAttachする
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			indicator.transform.SetParent( obj.transform );
			
			//AMoAdManagerをAttachする
			AD_AMoAdManager amoad = obj.AddComponent<AD_AMoAdManager>();
			// Assigned right after AddComponent, so the field is set after that component's Awake
			// but before its Start runs.
			amoad.indicator = indicator;      //アタッチしたAMoAdIndicator☆
			
			//初期化待ち
			while(!amoad.isInited){
				yield return new WaitForSeconds(WAIT_TIME);
			}
		}
		
		
		//AdManager
		if (AdManager.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			AdManager admanager = obj.AddComponent<AdManager>();
			while(!admanager.isInited){
				yield return new WaitForSeconds(WAIT_TIME);
			}
		}



		//InAppBilling
		if (InAppBillingManager.instance == null){
			obj = new GameObject();
			obj.transform.SetParent( this.transform );
			obj.AddComponent<OpenIABEventManager>();
			obj.AddComponent<InAppBillingManager>();
		}

		yield return new WaitForSeconds(WAIT_TIME);

		//MemoryManager
		if (MemoryManager.instance == null){
			obj = new GameObject();
			obj.AddComponent<MemoryManager>();
			obj.transform.SetParent(this.transform);
		}
		


		isInitedAllManager = true;
	}
}
