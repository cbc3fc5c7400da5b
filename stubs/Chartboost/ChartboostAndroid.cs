// Stand-in for the Chartboost Android plug-in (ChartboostAndroid, ChartboostAndroidManager): no ad is ever
// shown; every cache or show request is answered on the next frame with didFailToLoadInterstitialEvent, and a
// rewarded video with didFailToLoadRewardedVideoEvent, unless a test's own call set how the next video ends.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ChartboostAndroid
{
	/// <summary>Every request made, in order, e.g. "init", "cache:Default", "show:Default" (for tests).</summary>
	public static readonly List<string> Requests = new List<string>();

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		Requests.Add("init");
		Debug.Log("[Chartboost] init (no ads in this build)");
	}

	/// <summary>No ad can be fetched: answered as a failed load.</summary>
	public static void cacheInterstitial(string location)
	{
		Request("cache", location);
	}

	/// <summary>Nothing is shown: answered as a failed load, so no dismiss ever follows.</summary>
	public static void showInterstitial(string location)
	{
		Request("show", location);
	}

	/// <summary>
	/// For tests only: how the next rewarded video ends (true: watched to the end, false: closed before it). Used
	/// up by that request; with none set, the video has no content.
	/// </summary>
	public static bool? NextRewardedVideoForTest;

	public static void showRewardedVideo(string location)
	{
		Requests.Add("showRewardedVideo:" + location);
		bool? watched = NextRewardedVideoForTest;
		NextRewardedVideoForTest = null;
		Debug.Log("[Chartboost] showRewardedVideo(" + location + "): " + (watched == null ? "no content" : "test video"));
		NextFrame.Post(() => ChartboostAndroidManager.RaiseRewardedVideo(location, watched));
	}

	private static void Request(string kind, string location)
	{
		Requests.Add(kind + ":" + location);
		Debug.Log("[Chartboost] " + kind + "Interstitial(" + location + "): no content");
		NextFrame.Post(() => ChartboostAndroidManager.RaiseFailedToLoad(location));
	}
}

public static class ChartboostAndroidManager
{
	public static event Action<string> didFailToLoadInterstitialEvent;
	public static event Action<string> didDismissInterstitialEvent;
	public static event Action<string> didCloseInterstitialEvent;

	public static event Action<string> didFailToLoadRewardedVideoEvent;
	public static event Action<string, int> didCompleteRewardedVideoEvent;
	public static event Action<string> didDismissRewardedVideoEvent;

	internal static void RaiseRewardedVideo(string location, bool? watched)
	{
		if (watched == null)
		{
			if (didFailToLoadRewardedVideoEvent != null) didFailToLoadRewardedVideoEvent(location);
			return;
		}
		if (watched == true && didCompleteRewardedVideoEvent != null) didCompleteRewardedVideoEvent(location, 1);
		if (didDismissRewardedVideoEvent != null) didDismissRewardedVideoEvent(location);
	}

	internal static void RaiseFailedToLoad(string location)
	{
		if (didFailToLoadInterstitialEvent != null) didFailToLoadInterstitialEvent(location);
	}
}
