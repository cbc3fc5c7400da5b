/// <summary>
/// The consumable a drop in the level (ConsumableDropData) gives when picked up.
/// </summary>
public enum ConsumableType
{
    Bomb = 0,
    HealthPotion,
    InvulnerabilityPotion
}
