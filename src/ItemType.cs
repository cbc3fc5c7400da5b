/// <summary>
/// The consumable an item button of the level interface gives. Nothing can never be selected.
/// </summary>
public enum ItemType
{
    Nothing = 0,
    Bomb,
    HealingPotion,
    InvulnerabilityPotion
}
