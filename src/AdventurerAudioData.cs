using UnityEngine;

/// <summary>
/// A hero's Wwise event names; an empty name plays nothing.
/// </summary>
public class AdventurerAudioData : MonoBehaviour
{
    public string OnAttackEvent;
    public string OnStepEvent;
    public string OnHurtEvent;
    public string OnDeathEvent;
}
