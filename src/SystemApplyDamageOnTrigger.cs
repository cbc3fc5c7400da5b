/*
 * Applies clones of a trap's AttackDescription to attackable units of other factions that touch
 * this collider. A unit is hit once when it enters, while staying it is hit every applyTime
 * seconds by Update, and optionally once more on exit. attackedUnits and applyDamage are shared
 * between the trigger callbacks and Update, and the trap's shouldDoDamage flag gates all of them.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SystemApplyDamageOnTrigger : BaseSystem
{
    public bool applyOnTriggerEnter = true;
    public bool applyOnTriggerExit;
    public bool applyOnTriggerStay = true;

    private TrapStatsData damageData;
    private bool applyDamage;
    private float elapsedTime;

    /// <summary>
    /// Seconds between periodic hits, the reciprocal of hitsPerSecond.
    /// </summary>
    private float applyTime;

    List<AttackableData> attackedUnits;

    protected override void Awake()
    {
        base.Awake();
        attackedUnits = new List<AttackableData>();
        damageData = GetComponent<TrapStatsData>();
        applyTime = 1 / (damageData.hitsPerSecond);
    }

    void Update()
    {
        if (!applyDamage)
        {
            return;
        }

        if (!damageData.shouldDoDamage)
        {
            return;
        }

        elapsedTime += Time.deltaTime;
        // The timer restarts at zero instead of subtracting applyTime, so any leftover time is
        // dropped.
        if (elapsedTime >= applyTime)
        {
            elapsedTime = 0f;
            foreach (AttackableData attackedUnit in attackedUnits)
            {
                // Each hit gets its own clone of the description.
                attackedUnit.AddAttack(damageData.AttackDescription.Clone());
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!applyOnTriggerEnter)
        {
            return;
        }

        if (!damageData.shouldDoDamage)
        {
            return;
        }

        AttackableData attackable = other.GetComponent<AttackableData>();
        // Skips this object, units of the attacker's faction and units already listed, so entry
        // hits a unit once per listing. Resetting the timer makes the next periodic hit come a
        // full applyTime later.
        if (attackable != null && attackable.gameObject != gameObject && attackable.Faction != damageData.AttackDescription.AttackerFaction &&
             !attackedUnits.Contains(attackable))
        {
            attackable.AddAttack(damageData.AttackDescription.Clone());
            attackedUnits.Add(attackable);
            elapsedTime = 0f;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (!applyOnTriggerStay)
        {
            return;
        }

        if (!damageData.shouldDoDamage)
        {
            return;
        }

        AttackableData attackable = other.GetComponent<AttackableData>();
        // Stay arms the timer and lists the unit, which entry may not have done; Update applies
        // the damage.
        if (attackable != null && attackable.gameObject != gameObject && attackable.Faction != damageData.AttackDescription.AttackerFaction)
        {
            applyDamage = true;
            if (!attackedUnits.Contains(attackable))
            {
                attackedUnits.Add(attackable);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Any collider leaving, attackable or not, clears applyDamage. This stops periodic hits
        // for every listed unit until a stay event sets it again.
        applyDamage = false;

        AttackableData attackable = other.GetComponent<AttackableData>();
        if (attackable != null && attackable.gameObject != gameObject && attackable.Faction != damageData.AttackDescription.AttackerFaction)
        {
            attackedUnits.Remove(attackable);
            // The exit hit lands after the unit has been removed from the periodic list.
            if (applyOnTriggerExit && damageData.shouldDoDamage)
            {
                attackable.AddAttack(damageData.AttackDescription.Clone());
            }
        }
    }
}
