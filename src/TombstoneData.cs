/*
 * Sets up a tombstone from a platform user profile. A null profile deactivates the whole object;
 * otherwise the attached profile display is filled in and kept hidden until
 * SetFriendProfileVisible(true). Both setters do nothing when the display is unassigned.
 */
using UnityEngine;

public class TombstoneData : MonoBehaviour
{
    public GameCenterProfileData friend;    

    public void InitTombstone(UnityEngine.SocialPlatforms.IUserProfile friendProfile)
    {        
        if (friendProfile == null)
        {
            gameObject.SetActive(false);
        
        }
        else
        {
            SetFriendProfile(friendProfile);
            SetFriendProfileVisible(false);
        }
    }

    public void SetFriendProfile(UnityEngine.SocialPlatforms.IUserProfile friendProfile)
    {
        
        if (friend != null && friendProfile != null)
        {
            friend.UpdateInfo(friendProfile);            
        }
    }

    public void SetFriendProfileVisible(bool show)
    {        
        if (friend != null)
        {
            friend.gameObject.SetActive(show);
        }        
    }
}
