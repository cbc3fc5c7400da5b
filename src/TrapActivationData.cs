/*
 * Plain fields for a trap's arming, power, effect range and disarm position.
 */
using UnityEngine;

public class TrapActivationData : MonoBehaviour
{
    public bool isArmed;
    public bool isPowered;
    public float effectActivationRange;
    public Transform disarmPosition;
    public bool inEffectRange;
}
