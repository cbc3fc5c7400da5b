using UnityEngine;

/// <summary>
/// A monster's Wwise event names and "Bats" switch states; an empty name plays nothing.
/// </summary>
public class MonsterAudioData : MonoBehaviour
{
    public string OnAttackEvent;
    public string OnDieEvent;
    public string OnIdleStartEvent;
    public string OnIdleStopEvent;
    public string AngrySwitch;
    public string CalmSwitch;
}
