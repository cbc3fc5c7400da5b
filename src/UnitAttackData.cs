using UnityEngine;

/// <summary>
/// Attack settings of a unit, read by ServiceUnitAttack: its target, ranges, melee or projectile,
/// rounds of attacks and the faction its attacks belong to.
/// </summary>
public class UnitAttackData : MonoBehaviour
{
    public AttackFaction attackFaction;
    /// <summary>False: the unit attacks from where it stands and is held still.</summary>
    public bool moveInRange = true;
    /// <summary>Hits directly even when it has a projectile prefab.</summary>
    public bool isMeleeAttack;
    /// <summary>Projectiles are charged by the unit's mana (the wizard).</summary>
    public bool useChargeAttack;
    /// <summary>Point attacks start from; the unit's own transform when unset.</summary>
    public Transform attackStartTransform;
    public float attackRange = 80f;
    /// <summary>The target is dropped beyond this distance.</summary>
    public float maxFollowDistance = 480f;
    /// <summary>Attacks per round; 0 means unlimited.</summary>
    public int attackPerRounds;
    /// <summary>Extra wait after the last attack of a round.</summary>
    public float roundDelay;
    public ProjectileData projectilePrefab;
    public ParticleSystem attackEffect;

    protected AttackableData attackTarget;
    protected int attacksThisRound;

    /// <summary>
    /// Changing the target (or dropping it) starts a fresh round. ServiceUnitAttack drops the target
    /// once a limited round is used up, so the next target gets a full round again.
    /// </summary>
    public AttackableData AttackTarget
    {
        get { return attackTarget; }
        set
        {
            if (value != attackTarget)
            {
                attacksThisRound = attackPerRounds;
            }
            attackTarget = value;
        }
    }

    public int AttacksThisRound { get { return attacksThisRound; } set { attacksThisRound = value; } }

    public bool MoveInRange { get { return moveInRange; } }
    public bool IsMeleeAttack { get { return isMeleeAttack; } }
    public bool UseChargeAttack { get { return useChargeAttack; } }
    public Transform AttackStartTransform { get { return attackStartTransform != null ? attackStartTransform : transform; } }
    public float AttackRange { get { return attackRange; } }
    public float MaxFollowDistance { get { return maxFollowDistance; } }
    public int AttackPerRounds { get { return attackPerRounds; } }
    public float RoundDelay { get { return roundDelay; } }
    public ProjectileData ProjectilePrefab { get { return projectilePrefab; } }
    public AttackFaction AttackFaction { get { return attackFaction; } }
    public ParticleSystem AttackEffect { get { return attackEffect; } }
}
