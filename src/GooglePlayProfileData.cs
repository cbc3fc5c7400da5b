using UnityEngine;

/// <summary>
/// The signed-in player's Google Play profile on the loading screen: name and picture.
/// </summary>
public class GooglePlayProfileData : MonoBehaviour
{
    public tk2dTextMesh nameLabel;
    public Renderer picture;

    // Shows the local player's name and, when the platform has one, picture.
    public void UpdateInfo()
    {
        if (nameLabel != null)
        {
            nameLabel.SetText(Social.localUser.userName);
        }
        Texture2D image = Social.localUser.image;
        if (picture != null && image != null)
        {
            picture.material.mainTexture = image;
        }
    }
}
