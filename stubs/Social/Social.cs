// Stand-in for Unity's UnityEngine.Social: the sign-in service is not rebuilt, so the local user is never
// authenticated and every call answers false / empty through its callback. Reports are kept for tests.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly LocalUser user = new LocalUser();

		/// <summary>Every ReportProgress call in order: achievement id and progress (each answered false).</summary>
		public static readonly List<(string Id, double Progress)> ReportedProgress = new List<(string Id, double Progress)>();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			ReportedProgress.Add((achievementID, progress));
			Debug.Log("[Social] ReportProgress " + achievementID + " " + progress + ": not signed in");
			if (callback != null) callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("[Social] ReportScore " + board + " " + score + ": not signed in");
			if (callback != null) callback(false);
		}

		public static void ShowAchievementsUI() { Debug.Log("[Social] achievements UI: not signed in"); }
		public static void ShowLeaderboardUI() { Debug.Log("[Social] leaderboard UI: not signed in"); }

		/// <summary>Forgets the recorded progress reports (for tests).</summary>
		public static void Reset()
		{
			ReportedProgress.Clear();
		}

		/// <summary>The local player: never signed in, with no name or picture.</summary>
		private class LocalUser : ILocalUser
		{
			public string userName { get { return ""; } }
			public Texture2D image { get { return null; } }
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[Social] Authenticate: the sign-in service is not available");
				if (callback != null) callback(false);
			}
		}
	}
}
