/// <summary>
/// What a reward message box gives (RandomPrizeGeneratorData). SoftCurrency comes first, so an
/// ungenerated prize (the default: value 0, quantity 0) gives 0 coins rather than a free item.
/// The names are sent to analytics.
/// </summary>
public enum PrizeType
{
    SoftCurrency = 0,
    HardCurrency,
    Bomb,
    HealingPotion,
    ProtectionPotion
}
