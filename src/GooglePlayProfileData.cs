using UnityEngine;

/// <summary>
/// The signed-in player's Google Play profile on the loading screen: name and picture.
/// </summary>
public class GooglePlayProfileData : GameCenterProfileData
{
    // Shows the local player's name and, when the platform has one, picture.
    public void UpdateInfo()
    {
        UpdateInfo(Social.localUser);
    }
}
