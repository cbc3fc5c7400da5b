/// <summary>
/// Dispatch stage of an InputData: a global listener (None), or a receiver found by raycast through
/// its collider from the UI camera (UICollider) or the game camera (GameCollider).
/// </summary>
public enum InputFilter
{
    None = 0,
    UICollider,
    GameCollider,
}
