/*
 * Shows Chartboost interstitial and rewarded video ads only after the game server has initialized
 * and its bind settings allow them, and reports completed rewarded videos back to the server. A
 * single persistent instance subscribes to every SDK event in OnEnable and removes them in
 * OnDisable. Start sets SDK options and, if the SDK is already initialized, launches Init (else
 * didInitialize does), which pre-caches the rewarded video and selected interstitials. The show coroutines also wait for
 * isInited, which only the didInitialize callback sets. They then raise a loading indicator that
 * the fail, dismiss, close and click callbacks hide again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using VelriNex;

public class AD_Chartboost : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance in Start; any later copy destroys itself there.
	/// </summary>
	public static AD_Chartboost instance;

	ChartboostSDK.CBInPlay inPlayAd;
  	/// <summary>
  	/// Passed to setShouldPauseClickForConfirmation in Start; it is never assigned in this class,
  	/// so it stays false.
  	/// </summary>
  	bool ageGate;
  	/// <summary>
  	/// Set true by didPauseClickForConfirmation.
  	/// </summary>
  	bool activeAgeGate;
    /// <summary>
    /// Set only by didInitialize; both show coroutines spin on it, so they keep waiting as long as
    /// the SDK has not reported initialization.
    /// </summary>
    bool isInited;

  	/// <summary>
  	/// Start renames the GameObject to this.
  	/// </summary>
  	string objectName = "AD_ChartBoost";
  	bool autocache = true;
  	/// <summary>
  	/// The three should-display flags are only assigned here, so the shouldDisplay callbacks always
  	/// return true.
  	/// </summary>
  	bool showInterstitial = true;
  	bool showMoreApps = true;
  	bool showRewardedVideo = true;

	/// <summary>
	/// Run with StartCoroutine. A server bind of "0" for admode_inter cancels the ad. Otherwise it
	/// waits for SDK init, shows the indicator and requests the interstitial at the location named
	/// by AdManager.ins.interstitial_type.
	/// </summary>
	public IEnumerator ShowInterstitial(  ) {
		while (!ServerManager.instance.isServerInited) {
			yield return null;
		}

		// Server binds are read only after the server is initialized, so this check must come
		// after the wait above.
		if( Server.GetBind("admode_inter") == "0" )
			yield break;

		while (!isInited) {
			yield return null;
		}

		IndicatorManager.instance.Show( gameObject );
		ChartboostSDK.Chartboost.showInterstitial( ChartboostSDK.CBLocation.locationFromName( AdManager.ins.interstitial_type ) );
	}

	/// <summary>
	/// Follows the same sequence as ShowInterstitial, but is gated by admode_wall and always uses
	/// the "reward" location that Init pre-caches.
	/// </summary>
	public IEnumerator ShowRewardVideo(  ) {
		while (!ServerManager.instance.isServerInited) {
			yield return null;
		}

		if( Server.GetBind("admode_wall") == "0" )
			yield break;

		while (!isInited) {
			yield return null;
		}

		IndicatorManager.instance.Show( gameObject );
		ChartboostSDK.Chartboost.showRewardedVideo( ChartboostSDK.CBLocation.locationFromName("reward") );
	}

	/// <summary>
	/// OnEnable runs before Start, so handlers are attached even on a duplicate that Start then
	/// destroys; that duplicate's OnDisable removes only its own delegates.
	/// </summary>
	void OnEnable() {
		SetupDelegates();
	}

  	// Use this for initialization
  	void Start () {
		// Singleton check: a duplicate returns here before it touches any SDK settings.
		if (instance == null) {
			instance = this;
		} else {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		gameObject.name = objectName;

    	ChartboostSDK.Chartboost.setShouldPauseClickForConfirmation(ageGate);
    	ChartboostSDK.Chartboost.setAutoCacheAds(autocache);
    
    	Debug.Log("Is Initialized: " + ChartboostSDK.Chartboost.isInitialized());
    
    	// If the SDK is not initialized at this point, or didInitialize has already started Init,
    	// Init is left to didInitialize.
    	if(!ChartboostSDK.Chartboost.isInitialized() || isInited) {
    		return;
    	}

		StartCoroutine( Init() );
  	}

	/// <summary>
	/// Waits for ServerManager to exist and finish initializing, because the interstitial choice
	/// below reads server binds.
	/// </summary>
	IEnumerator Init () {
		while (ServerManager.instance == null) {
			yield return null;
		}

		while (!ServerManager.instance.isServerInited) {
			yield return null;
		}
		ChartboostSDK.Chartboost.cacheRewardedVideo( ChartboostSDK.CBLocation.locationFromName("reward") );

		// Each bind key containing both "chartboost_" and "inter_rate_" plus the language names an
		// interstitial type. For example, with languageFile "en", the key
		// "chartboost_inter_rate_en_stage" becomes interKey "_stage" and interType "_stage_inter".
		// It is cached only if bind "inter_rate_en__stage_chartboost" equals "0".
		foreach( var item in Server.bind ) {
			if( item.Key.IndexOf("chartboost_") >= 0 && item.Key.IndexOf("inter_rate_"+User.languageFile) >= 0 ) {
				string interKey = item.Key.Replace("chartboost_","").Replace("inter_rate_"+User.languageFile,"");
				string interType = interKey + "_inter";

				if( Server.GetBind( "inter_rate_" + User.languageFile + "_" + interKey + "_chartboost") == "0" ) {
					ChartboostSDK.Chartboost.cacheInterstitial( ChartboostSDK.CBLocation.locationFromName( interType ) );
				}
			}
		}
	}

    /// <summary>
    /// Every handler added here needs a matching removal in OnDisable. Otherwise the static SDK
    /// events would keep references to a destroyed object's methods.
    /// </summary>
    void SetupDelegates () {
		// Listen to all impression-related events
		ChartboostSDK.Chartboost.didInitialize += didInitialize;
		ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
		ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
		ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitial;
		ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
		ChartboostSDK.Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
		ChartboostSDK.Chartboost.didDisplayInterstitial += didDisplayInterstitial;
		
		ChartboostSDK.Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
		ChartboostSDK.Chartboost.didDismissMoreApps += didDismissMoreApps;
		ChartboostSDK.Chartboost.didCloseMoreApps += didCloseMoreApps;
		ChartboostSDK.Chartboost.didClickMoreApps += didClickMoreApps;
		ChartboostSDK.Chartboost.didCacheMoreApps += didCacheMoreApps;
		ChartboostSDK.Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
		ChartboostSDK.Chartboost.didDisplayMoreApps += didDisplayMoreApps;
		
		ChartboostSDK.Chartboost.didFailToRecordClick += didFailToRecordClick;
		
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		ChartboostSDK.Chartboost.didClickRewardedVideo += didClickRewardedVideo;
		ChartboostSDK.Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		ChartboostSDK.Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		ChartboostSDK.Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
		
		ChartboostSDK.Chartboost.didCacheInPlay += didCacheInPlay;
		ChartboostSDK.Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
		
		ChartboostSDK.Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
		ChartboostSDK.Chartboost.willDisplayVideo += willDisplayVideo;
    }

	void OnDisable () {
		// Remove event handlers
		ChartboostSDK.Chartboost.didInitialize -= didInitialize;
		ChartboostSDK.Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
		ChartboostSDK.Chartboost.didDismissInterstitial -= didDismissInterstitial;
		ChartboostSDK.Chartboost.didCloseInterstitial -= didCloseInterstitial;
		ChartboostSDK.Chartboost.didClickInterstitial -= didClickInterstitial;
		ChartboostSDK.Chartboost.didCacheInterstitial -= didCacheInterstitial;
		ChartboostSDK.Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
		ChartboostSDK.Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
		
		ChartboostSDK.Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
		ChartboostSDK.Chartboost.didDismissMoreApps -= didDismissMoreApps;
		ChartboostSDK.Chartboost.didCloseMoreApps -= didCloseMoreApps;
		ChartboostSDK.Chartboost.didClickMoreApps -= didClickMoreApps;
		ChartboostSDK.Chartboost.didCacheMoreApps -= didCacheMoreApps;
		ChartboostSDK.Chartboost.shouldDisplayMoreApps -= shouldDisplayMoreApps;
		ChartboostSDK.Chartboost.didDisplayMoreApps -= didDisplayMoreApps;
		
		ChartboostSDK.Chartboost.didFailToRecordClick -= didFailToRecordClick;
		
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		ChartboostSDK.Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
		ChartboostSDK.Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
		ChartboostSDK.Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
		ChartboostSDK.Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
		ChartboostSDK.Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
		
		ChartboostSDK.Chartboost.didCacheInPlay -= didCacheInPlay;
		ChartboostSDK.Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;
		
		ChartboostSDK.Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
		ChartboostSDK.Chartboost.willDisplayVideo -= willDisplayVideo;
	}
    
    
	/// <summary>
	/// The only place isInited becomes true, which releases the waiting show coroutines.
	/// </summary>
	void didInitialize( bool status ) {
		Debug.Log( string.Format( "didInitialize: {0}", status ) );
        if (!isInited) StartCoroutine( Init() );
        isInited = true;
	}

	/// <summary>
	/// Hiding the indicator on a load failure keeps it from staying up when no ad appears.
	/// </summary>
	void didFailToLoadInterstitial( ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( string.Format( "didFailToLoadInterstitial: {0} at location {1}", error, location ) );
	}
	
	void didDismissInterstitial( ChartboostSDK.CBLocation location ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( "didDismissInterstitial: " + location );
	}
	
	void didCloseInterstitial( ChartboostSDK.CBLocation location ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( "didCloseInterstitial: " + location );
		AdManager.instance.OnRecieve( "Close", gameObject, string.Empty );
	}

	void didClickInterstitial( ChartboostSDK.CBLocation location ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( "didClickInterstitial: " + location );
	}
	
	void didCacheInterstitial( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didCacheInterstitial: " + location );
	}

	/// <summary>
	/// Logs the decision and returns showInterstitial, which is always true.
	/// </summary>
	bool shouldDisplayInterstitial( ChartboostSDK.CBLocation location ) {
		Debug.Log( "shouldDisplayInterstitial @" + location + " : " + showInterstitial);
		return showInterstitial;
	}

	void didDisplayInterstitial( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didDisplayInterstitial: " + location );
	}

	/// <summary>
	/// Hides the indicator, although neither show coroutine requests More Apps.
	/// </summary>
	void didFailToLoadMoreApps( ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( string.Format( "didFailToLoadMoreApps: {0} at location: {1}", error, location ) );
	}
	
	void didDismissMoreApps( ChartboostSDK.CBLocation location ) {
		Debug.Log( string.Format( "didDismissMoreApps at location: {0}", location ) );
	}
	
	void didCloseMoreApps( ChartboostSDK.CBLocation location ) {
		Debug.Log( string.Format( "didCloseMoreApps at location: {0}", location ) );
	}
	
	void didClickMoreApps( ChartboostSDK.CBLocation location ) {
		Debug.Log( string.Format( "didClickMoreApps at location: {0}", location ) );
	}
	
	void didCacheMoreApps( ChartboostSDK.CBLocation location ) {
		Debug.Log( string.Format( "didCacheMoreApps at location: {0}", location ) );
	}

	bool shouldDisplayMoreApps( ChartboostSDK.CBLocation location ) {
		Debug.Log( string.Format( "shouldDisplayMoreApps at location: {0}: {1}", location, showMoreApps ) );
		return showMoreApps;
	}

	void didDisplayMoreApps( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didDisplayMoreApps: " + location );
	}

	/// <summary>
	/// A failed click recording also clears the indicator.
	/// </summary>
	void didFailToRecordClick( ChartboostSDK.CBLocation location, ChartboostSDK.CBClickError error ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( string.Format( "didFailToRecordClick: {0} at location: {1}", error, location ) );
	}
	
	void didFailToLoadRewardedVideo( ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( string.Format( "didFailToLoadRewardedVideo: {0} at location {1}", error, location ) );
	}
	
	/// <summary>
	/// Unlike close, dismissing a rewarded video leaves the indicator as it is.
	/// </summary>
	void didDismissRewardedVideo( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didDismissRewardedVideo: " + location );
	}
	
	void didCloseRewardedVideo( ChartboostSDK.CBLocation location ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( "didCloseRewardedVideo: " + location );
	}

	void didClickRewardedVideo( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didClickRewardedVideo: " + location );
	}

	void didCacheRewardedVideo( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didCacheRewardedVideo: " + location );
	}

	bool shouldDisplayRewardedVideo( ChartboostSDK.CBLocation location ) {
		Debug.Log( "shouldDisplayRewardedVideo @" + location + " : " + showRewardedVideo);
		return showRewardedVideo;
	}

	/// <summary>
	/// Credits the reward by calling ChipAPI with source "chartboost" and the SDK's reward amount,
	/// and ignores the response. If the server is missing or not initialized, the reward is dropped
	/// rather than queued.
	/// </summary>
	void didCompleteRewardedVideo( ChartboostSDK.CBLocation location, int reward ) {
		if ((ServerManager.instance == null) || !ServerManager.instance.isServerInited) {
			return;
		}

		Debug.Log( string.Format( "didCompleteRewardedVideo: reward {0} at location {1}", reward, location ) );
		ServerManager.instance.ChipAPI ("chartboost", reward, res => {});
	}

	void didDisplayRewardedVideo( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didDisplayRewardedVideo: " + location );
	}

	void didCacheInPlay( ChartboostSDK.CBLocation location ) {
		Debug.Log( "didCacheInPlay called: " + location );
	}

	/// <summary>
	/// Hides the indicator on an in-play load failure as well.
	/// </summary>
	void didFailToLoadInPlay( ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error ) {
    	IndicatorManager.instance.Hide( gameObject );
		Debug.Log( string.Format( "didFailToLoadInPlay: {0} at location: {1}", error, location ) );
	}
	
	/// <summary>
	/// Only records that a click was paused.
	/// </summary>
	void didPauseClickForConfirmation() {
		Debug.Log( "didPauseClickForConfirmation called" );
		activeAgeGate = true;
	}
	
	void willDisplayVideo( ChartboostSDK.CBLocation location ) {
		Debug.Log( "willDisplayVideo: " + location );
	}

	/// <summary>
	/// Sends a Google Play purchase event built from fixed strings.
	/// </summary>
	void TrackIAP() {
		Debug.Log( "TrackIAP" );
		ChartboostSDK.Chartboost.trackInAppGooglePlayPurchaseEvent( "SampleItem", "TestPurchase", "0.99", "USD", "ProductID", "PurchaseData", "PurchaseSignature" );
	}
}
