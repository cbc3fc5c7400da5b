/// <summary>
/// A locked door opens only with a key, which it uses up.
/// </summary>
public enum DoorType
{
    Unlocked,
    Locked,
}
