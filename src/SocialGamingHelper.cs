using UnityEngine;

/// <summary>
/// The player's social platform (Google Play games services, through UnityEngine.Social): sign-in
/// and the platform's own achievements and leaderboards screens.
/// </summary>
public static class SocialGamingHelper
{
    private static bool initialized;
    private static bool authenticating;

    // True once the local player is signed in.
    public static bool IsAuthenticated { get { return Social.localUser.authenticated; } }

    // Readies the platform for sign-in; done once.
    public static void Init()
    {
        if (!initialized)
        {
            initialized = true;
            authenticating = false;
            Debug.Log("Social platform ready");
        }
    }

    // Signs the local player in (once at a time); the result shows in IsAuthenticated.
    public static void Authenticate()
    {
        Init();
        if (authenticating || IsAuthenticated)
        {
            return;
        }
        authenticating = true;
        Social.localUser.Authenticate(success =>
        {
            authenticating = false;
            Debug.Log(success ? "Signed in as " + Social.localUser.userName : "Sign-in failed");
        });
    }

    // The platform's achievements screen; a player not signed in is asked to sign in instead.
    public static void ShowAchievementsUI()
    {
        if (IsAuthenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            Authenticate();
        }
    }

    // The platform's leaderboards screen; a player not signed in is asked to sign in instead.
    public static void ShowLeaderboardUI()
    {
        if (IsAuthenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Authenticate();
        }
    }
}
