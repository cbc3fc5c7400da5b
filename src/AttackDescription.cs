using UnityEngine;

/// <summary>
/// One attack queued on an AttackableData. SystemUnitDefense writes the resolved damage back into
/// Damage, so a description that is sent more than once must be cloned for each hit.
/// </summary>
public class AttackDescription
{
    public AttackDescription(Vector2 direction, float damage, AttackFaction faction, GameObject attacker = null, AttackableData initialTarget = null)
    {
        Direction = direction;
        Damage = damage;
        AttackerFaction = faction;
        Attacker = attacker;
        InitialTarget = initialTarget;
    }

    /// <summary>Direction the attack travels in.</summary>
    public Vector2 Direction { get; private set; }

    /// <summary>Attack power, or a share of the target's max health when IsPercentageBased.</summary>
    public float Damage { get; set; }

    /// <summary>Multiplier of the computed damage (split over a round, magic charge, explosions).</summary>
    public float DamageRatio { get; set; } = 1f;

    public AttackFaction AttackerFaction { get; private set; }

    /// <summary>The unit or trap that attacks; null for a bomb.</summary>
    public GameObject Attacker { get; private set; }

    /// <summary>The target a projectile was thrown at, if any.</summary>
    public AttackableData InitialTarget { get; private set; }

    public bool IsPercentageBased { get; set; }

    public bool CanBeBlocked { get; set; }

    public bool IsCritical { get; set; }

    /// <summary>Damage multiplier of a critical hit.</summary>
    public float CriticalMultiplier { get; set; } = 1f;

    /// <summary>
    /// An independent copy, so per-target changes leave the original as it was.
    /// </summary>
    public AttackDescription Clone()
    {
        return (AttackDescription)MemberwiseClone();
    }
}
