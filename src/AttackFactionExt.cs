/// <summary>
/// Faction rules for attacks.
/// </summary>
public static class AttackFactionExt
{
    /// <summary>
    /// True when an attack of the attacker's faction may hit a target of the other faction: a side
    /// never hits its own, as SystemApplyDamageOnTrigger also checks.
    /// </summary>
    public static bool CanAttack(this AttackFaction attacker, AttackFaction target)
    {
        return attacker != target;
    }
}
