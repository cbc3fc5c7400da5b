/// <summary>
/// The stat a piece of equipment raises. The configuration names them "attack", "defense",
/// "health", "block", "crit" and "magic" (EquipmentStore.BoostTypeFromString); any other name is
/// None.
/// </summary>
public enum EquipmentBoostType
{
    None = 0,
    AttackPower,
    DefensePower,
    Health,
    BlockChance,
    CriticalFactor,
    MagicPower
}
