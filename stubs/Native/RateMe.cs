// Stand-in for the native RateMe plug-in: the rating prompt is recorded and logged, never shown.
using System.Collections.Generic;
using UnityEngine;

public static class RateMe
{
	/// <summary>Every askToRate call in order: app id and title (for tests).</summary>
	public static readonly List<(string AppId, string Title)> Requests = new List<(string AppId, string Title)>();

	public static void askToRate(string appId, string title, string message, string rateNowLabel, string askLaterLabel, string noThanksLabel)
	{
		Requests.Add((appId, title));
		Debug.Log("[RateMe] " + title + ": " + message + " [" + rateNowLabel + "|" + askLaterLabel + "|" + noThanksLabel + "]");
	}
}
