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
		/// <summary>Every ReportScore call in order: leaderboard id and score (each answered false).</summary>
		public static readonly List<(string Board, long Score)> ReportedScores = new List<(string Board, long Score)>();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			ReportedProgress.Add((achievementID, progress));
			Debug.Log("[Social] ReportProgress " + achievementID + " " + progress + ": not signed in");
			if (callback != null) callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			ReportedScores.Add((board, score));
			Debug.Log("[Social] ReportScore " + board + " " + score + ": not signed in");
			if (callback != null) callback(false);
		}

		/// <summary>Not signed in: no achievements.</summary>
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null) callback(new IAchievement[0]);
		}

		public static void ShowAchievementsUI() { Debug.Log("[Social] achievements UI: not signed in"); }
		public static void ShowLeaderboardUI() { Debug.Log("[Social] leaderboard UI: not signed in"); }

		/// <summary>Forgets the recorded reports (for tests).</summary>
		public static void Reset()
		{
			ReportedProgress.Clear();
			ReportedScores.Clear();
		}

		/// <summary>The local player: never signed in, with no name, id, friends or picture.</summary>
		private class LocalUser : ILocalUser
		{
			public string userName { get { return ""; } }
			public string id { get { return ""; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return UserState.Offline; } }
			public Texture2D image { get { return null; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[Social] Authenticate: the sign-in service is not available");
				if (callback != null) callback(false);
			}

			public void LoadFriends(Action<bool> callback) { if (callback != null) callback(false); }
		}
	}
}
