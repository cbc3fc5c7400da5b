// Stand-in for the Flurry Android analytics plug-in (FlurryAndroid): events are logged and kept; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	/// <summary>Every logged event in order: name, parameters (null when none) and whether it is timed.</summary>
	public static readonly List<(string Name, Dictionary<string, string> Parameters, bool Timed)> LoggedEvents =
		new List<(string Name, Dictionary<string, string> Parameters, bool Timed)>();

	public static void onStartSession(string apiKey, bool initializeInAppPurchases, bool enableLogging)
	{
		Debug.Log("[Flurry] session start");
	}

	public static void onEndSession()
	{
		Debug.Log("[Flurry] session end");
	}

	public static void setUserID(string userId)
	{
		Debug.Log("[Flurry] user id " + userId);
	}

	public static void logEvent(string eventName) { logEvent(eventName, null, false); }
	public static void logEvent(string eventName, bool isTimed) { logEvent(eventName, null, isTimed); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Dictionary<string, string> copy = parameters != null ? new Dictionary<string, string>(parameters) : null;
		LoggedEvents.Add((eventName, copy, isTimed));
		string text = "[Flurry] " + eventName + (isTimed ? " (timed)" : "");
		if (copy != null) foreach (KeyValuePair<string, string> p in copy) text += " " + p.Key + "=" + p.Value;
		Debug.Log(text);
	}

	public static void endTimedEvent(string eventName)
	{
		Debug.Log("[Flurry] end " + eventName);
	}

	/// <summary>Forgets everything recorded (for tests).</summary>
	public static void Reset()
	{
		LoggedEvents.Clear();
	}
}
