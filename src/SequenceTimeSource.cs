/// <summary>
/// The clock that advances a Sequence.
/// </summary>
public enum SequenceTimeSource
{
    GameTime,   // Time.deltaTime: scaled, stands still while Time.timeScale is 0
    RealTime    // Time.unscaledDeltaTime: keeps running while the game is paused
}
