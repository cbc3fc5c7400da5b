/*
 * Holds a trap timer's state and timing settings. Awake makes it inactive, and StartTimer and
 * StopTimer only switch the state.
 */
using UnityEngine;

public class TimedTrapData: MonoBehaviour
{
    public TimerState state;
    
    public float startDelay;
    public float timeInterval;
    public float armDuration;

    public float timeElapsed;

    void Awake()
    {
        state = TimerState.Inactive;
    }

    public void StartTimer()
    {
        state = TimerState.StartingDelay;
    }

    public void StopTimer()
    {
        state = TimerState.Inactive;
    }

    private void Update()
    {
        
    }
}
