/*
 * Holds four public strings, each named for a trap event; it has no behavior.
 */
using UnityEngine;

public class TrapAudioData : MonoBehaviour
{
    public string OnActivatedEvent;
    public string OnHitEvent;
    public string OnStopEvent;
    public string OnDisarm;
}
