/*
 * Stand-in for the Chartboost SDK (ChartboostSDK namespace) that AD_Chartboost calls. The SDK
 * reports itself initialised (didInitialize) on its first use; caching raises the cache events;
 * showInterstitial asks shouldDisplayInterstitial, then raises display and close; showRewardedVideo
 * asks shouldDisplayRewardedVideo, then raises display, completion with the location's reward,
 * and close. Everything it does is printed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { INTERNAL }
	public enum CBClickError { INTERNAL }
	public class CBInPlay { }

	public class CBLocation
	{
		string name;
		CBLocation(string name) { this.name = name; }
		public static CBLocation locationFromName(string name) { return new CBLocation(name); }
		public override string ToString() { return name; }
	}

#pragma warning disable 0067 // events this stand-in never has cause to raise
	public static class Chartboost
	{
		public static event Action<bool> didInitialize;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didDismissMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;
		public static event Action<CBLocation> didClickMoreApps;
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Func<CBLocation, bool> shouldDisplayMoreApps;
		public static event Action<CBLocation> didDisplayMoreApps;
		public static event Action<CBLocation, CBClickError> didFailToRecordClick;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didCacheInPlay;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
		public static event Action didPauseClickForConfirmation;
		public static event Action<CBLocation> willDisplayVideo;

		// The reward each location pays, as set on the network's dashboard.
		static readonly Dictionary<string, int> rewards = new Dictionary<string, int> { { "reward", 10 } };
		static Action<bool> told;

		// a new engine's listener (a restarted app) is told again
		static void Use()
		{
			if (didInitialize == told) return;
			told = didInitialize;
			Debug.Log("Chartboost: initialized");
			if (didInitialize != null) didInitialize(true);
		}

		static void Raise(Action<CBLocation> e, CBLocation location)
		{
			if (e != null) e(location);
		}

		/// <summary>
		/// Always true in this stub, and the first call raises didInitialize; the real SDK reports
		/// whether its own start-up has finished and raises didInitialize itself when it does.
		/// </summary>
		public static bool isInitialized() { Use(); return true; }

		public static void setShouldPauseClickForConfirmation(bool shouldPause) { Use(); Debug.Log("Chartboost: pause click for confirmation " + shouldPause); }

		public static void setAutoCacheAds(bool autoCache) { Use(); Debug.Log("Chartboost: auto cache " + autoCache); }

		public static void cacheInterstitial(CBLocation location)
		{
			Use();
			Debug.Log("Chartboost: cache interstitial " + location);
			Raise(didCacheInterstitial, location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			Use();
			Debug.Log("Chartboost: cache rewarded video " + location);
			Raise(didCacheRewardedVideo, location);
		}

		/// <summary>
		/// Display and close are raised at once, within this call, unlike the real SDK, which shows
		/// the ad and raises didCloseInterstitial only when the user closes it.
		/// </summary>
		public static void showInterstitial(CBLocation location)
		{
			Use();
			if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) return;
			Debug.Log("Chartboost: interstitial shown and closed at " + location);
			Raise(didDisplayInterstitial, location);
			Raise(didCloseInterstitial, location);
		}

		/// <summary>
		/// The video always counts as watched to the end here; with the real SDK, completion and
		/// its reward come only if the user finishes it.
		/// </summary>
		public static void showRewardedVideo(CBLocation location)
		{
			Use();
			if (shouldDisplayRewardedVideo != null && !shouldDisplayRewardedVideo(location)) return;
			int reward;
			rewards.TryGetValue(location.ToString(), out reward);
			Debug.Log("Chartboost: rewarded video shown to the end at " + location + ", reward " + reward);
			Raise(willDisplayVideo, location);
			Raise(didDisplayRewardedVideo, location);
			if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, reward);
			Raise(didCloseRewardedVideo, location);
		}

		public static void trackInAppGooglePlayPurchaseEvent(string title, string description, string price, string currency, string productID, string purchaseData, string purchaseSignature)
		{
			Use();
			Debug.Log("Chartboost: track purchase " + productID + " " + price + " " + currency);
		}
	}
}
