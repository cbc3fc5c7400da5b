/// <summary>
/// Floating-text styles. Each value indexes GlobalFloatingText's prefabs, so the prefabs follow
/// this order.
/// </summary>
public enum Fonts
{
    SmallFont,
    TitleFont,
    HitFont,
    CriticalHitFont,
    HealFont,
    CombatStatusFont,
}
