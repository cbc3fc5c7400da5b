using UnityEngine;

/// <summary>
/// Holds inspector-set range and cycle values as read-only properties. It has no behaviour of its
/// own.
/// </summary>
public class TorchData : MonoBehaviour
{
    #region Inspector fields
    [SerializeField]
    protected float minRange;
    [SerializeField]
    protected float maxRange;
    [SerializeField]
    protected float cycleDuration;
    #endregion

    #region Properties
    public float MinRange
    {
        get { return minRange; }
    }

    public float MaxRange
    {
        get { return maxRange; }
    }

    public float CycleDuration 
    {
        get { return cycleDuration; }
    }
    #endregion
}
