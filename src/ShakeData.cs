/*
 * Holds inspector-tunable shake settings: a strength, its decay per second and an active flag. The
 * strength and decay setters clamp negative values to zero.
 */
using UnityEngine;

public class ShakeData : MonoBehaviour
{
    #region Unity Inspector Fields
    [SerializeField]
    protected float intensity;
    [SerializeField]
    protected float decayPerSecond;
    [SerializeField]
    protected bool isActive;
    #endregion

    #region Properties
    public float Intensity {
        get { return intensity; }
        set { intensity = Mathf.Max(0, value); }
    }

    public float DecayPerSecond {
        get { return decayPerSecond; }
        set { decayPerSecond = Mathf.Max(0, value); } 
    }

    public bool IsActive {
        get { return isActive; }
        set { isActive = value; } 
    }   
    #endregion
}
