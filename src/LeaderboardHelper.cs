using UnityEngine;

/// <summary>
/// Scores for the social platform's leaderboards (UnityEngine.Social). AddToScore keeps a running
/// total per leaderboard in PlayerPrefs and reports it.
/// </summary>
public static class LeaderboardHelper
{
    private const string PrefsPrefix = "Leaderboard_";

    // Reports a score as it is.
    public static void ReportScore(string leaderboardId, int score)
    {
        Social.ReportScore(score, leaderboardId, success =>
        {
            if (!success)
            {
                Debug.Log("Score " + score + " not reported to " + leaderboardId);
            }
        });
    }

    // Adds amount to the player's total on the leaderboard, saves and reports the new total.
    public static void AddToScore(string leaderboardId, int amount)
    {
        string key = PrefsPrefix + leaderboardId;
        int total = PlayerPrefs.GetInt(key, 0) + amount;
        PlayerPrefs.SetInt(key, total);
        PlayerPrefs.Save();
        ReportScore(leaderboardId, total);
    }
}
