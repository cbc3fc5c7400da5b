using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a unit or object a target: its faction, the point where it is hit, and the attacks queued
/// on it since the last physics step. Its system (SystemUnitDefense, SystemDestructable,
/// SystemRevealSecretPassage) resolves them and clears the list. A disabled one is no target.
/// </summary>
public class AttackableData : BaseComponent
{
    public AttackFaction faction;
    /// <summary>Point where the unit is hit; the unit's own transform when unset.</summary>
    public Transform attackTargetTransform;
    /// <summary>Body radius, taken off the distance in attack range checks.</summary>
    public float receptionRadius;

    protected List<AttackDescription> attacks = new List<AttackDescription>();

    /// <summary>
    /// Raised with each attack before it is queued, so listeners may change it (a bat's first-hit
    /// critical).
    /// </summary>
    public event Action<AttackDescription> OnAddAttackModifier;

    public AttackFaction Faction { get { return faction; } }

    public Transform AttackTargetTransform
    {
        get { return attackTargetTransform != null ? attackTargetTransform : LocalTransform; }
    }

    public float ReceptionRadius { get { return receptionRadius; } }

    public List<AttackDescription> Attacks { get { return attacks; } }

    public void AddAttack(AttackDescription attack)
    {
        // A dead unit, a broken crate or a hero who is not the leader takes no hits.
        if (!enabled)
        {
            return;
        }
        if (OnAddAttackModifier != null)
        {
            OnAddAttackModifier(attack);
        }
        attacks.Add(attack);
    }
}
