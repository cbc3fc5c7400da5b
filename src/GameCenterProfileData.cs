using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A player's profile (name and picture): a friend's on a tombstone where the friend fell, or
/// the local player's (GooglePlayProfileData).
/// </summary>
public class GameCenterProfileData : MonoBehaviour
{
    public tk2dTextMesh nameLabel;
    public Renderer picture;

    public void UpdateInfo(IUserProfile profile)
    {
        if (nameLabel != null)
        {
            nameLabel.SetText(profile.userName);
        }
        if (picture != null && profile.image != null)
        {
            picture.material.mainTexture = profile.image;
        }
    }
}
