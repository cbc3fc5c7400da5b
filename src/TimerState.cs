/// <summary>
/// The state of a timed trap's timer (TimedTrapData): Inactive until StartTimer, then waiting out
/// its start delay.
/// </summary>
public enum TimerState
{
    Inactive,
    StartingDelay
}
