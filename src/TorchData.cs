using UnityEngine;

/// <summary>
/// Holds inspector-set range and cycle values as read-only properties. SystemAdventurerTorch pulses
/// the torch's FogVisionData.Range between MinRange and MaxRange, one rise or fall per
/// AnimationRandomDuration.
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

    /// <summary>
    /// Half a cycle, varied by up to a quarter either way on each read so the flicker is uneven.
    /// </summary>
    public float AnimationRandomDuration
    {
        get { return cycleDuration * 0.5f * Random.Range(0.75f, 1.25f); }
    }
    #endregion
}
