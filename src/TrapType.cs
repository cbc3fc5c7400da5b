/// <summary>
/// Kind of trap; it picks the impact sound and the fire achievements.
/// </summary>
public enum TrapType
{
    Fire,
    Sawblade,
    Spinning,
}
