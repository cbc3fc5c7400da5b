/*
 * Builds the trap's AttackDescription once in Awake from damageValue, with a zero vector, the trap
 * faction and percentage-based damage.
 */
using UnityEngine;

public class TrapStatsData : MonoBehaviour
{
    public float damageValue = 10f;
    public float hitsPerSecond = 1f;
    public bool shouldDoDamage = true;

    public AttackDescription AttackDescription { get; set; }

    private void Awake()
    {
        AttackDescription = new AttackDescription(Vector2.zero, damageValue, AttackFaction.Traps, gameObject);
        AttackDescription.IsPercentageBased = true;
    }
}
