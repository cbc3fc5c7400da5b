using UnityEngine;

/// <summary>
/// On the game camera: the transform SystemCameraFollowTarget keeps in view. SystemAdventurerAI
/// points it at the leader.
/// </summary>
public class CameraFocusData : MonoBehaviour
{
    [SerializeField]
    protected Transform target;

    public Transform Target
    {
        get { return target; }
        set { target = value; }
    }
}
