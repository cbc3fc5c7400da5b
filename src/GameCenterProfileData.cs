using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A friend's profile (name and picture), shown on a tombstone where the friend fell.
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
