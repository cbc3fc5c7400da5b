using System;
using SimpleJSON;
using UnityEngine;

// A helper class for the combat rules, such as damage computations.
[Serializable]
public class CombatRules
{
    public static readonly string EditFilename = "Project/Content/Configurations/combat_rules.txt";
	public static readonly string ConfigurationKey = "combat";

	// this is just a normalized value, meaning that lowering this value will increase the impact
	// of attack points vs. defense points. And vice versa, increasing this value will lower
	// the normalized impact of attack vs defense, diminishing the impact of character stats to
	// determine the damage done.
	protected float attackModifierTierRange;
	
	// increasing this value will increase the damage as the attack goes down while the defense goes up,
	// it won't have a lot of effect on how damage is computed if the attack power is greater than the defense,
	// hence the name.
	protected float lowTierAttackDecreaseFactor;
	
	// this value should always be between 0 and 1, it defines how much the damage will increase as the
	// attack goes up and the defense goes down, default is 0.65, which lowers the rate at which the damage
	// increases, making it more balanced.
	protected float highTierAttackIncreaseFactor;
	
	// a value that simply tells us the max bonus ratio that medium attack can provide (0 would mean that only the
	// base attack would increase the damage... which could be enough if the base attack is sufficiently high)
	protected float highAttackMaxIncreaseBonus;
	
	// just defines the minimum amount of damage an attack can do if it's successful.
	protected float minDamage;
	
	// this is used to allow for negative value (allows for an -5 to +5 range over a fixed delta... let's say 2.5)
	// without it the min would be -5 and the max would be -2.5, now it is -2.5 to +5.
	protected float baseDamage;
	
	// we use attack percentage really, since we don't won't the damage to increase much.
	// so let's say 5% that would mean that for each attack point the damage would increase by 0.05
	protected float damageIncreasePerAttackPoint;
	
	
	public CombatRules()
	{
		// information here should come from a game resource file

		attackModifierTierRange = 10;  			// let's say every 10 points of attack change the scale
		lowTierAttackDecreaseFactor = 0.85f;		// with a 15% of how much damage will increase at each level of negative y
		highTierAttackIncreaseFactor = 0.65f;		// the higher the attack... the more damage it makes, but we need to balance it
		highAttackMaxIncreaseBonus = 0.75f;		// hence we allow a 75% extra bonus as the max bonus
		
		minDamage = 1;							// default to 1 (always done when the attack hits)
		
		baseDamage = -4;						// damage at the start of the chart.
		damageIncreasePerAttackPoint = 0.8f;		// no need to have the damage uncap... 	
	}

	public void Load(JSONNode node) {
		// Most values are floored at 0. The tier range is at least 1, so ComputeDamage never
		// divides by zero. baseDamage alone may be negative.
		minDamage = Mathf.Max(0, node["minDamage"].AsFloat);
		baseDamage = node["baseDamage"].AsFloat;
		damageIncreasePerAttackPoint = Mathf.Max(0, node["damageIncreasePerAttackPoint"].AsFloat);
		attackModifierTierRange = Mathf.Max(1, node["attackModifierTierRange"].AsFloat);
		lowTierAttackDecreaseFactor = Mathf.Max(0, node["lowTierAttackDecreaseFactor"].AsFloat);
		highTierAttackIncreaseFactor = Mathf.Max(0, node["highTierAttackIncreaseFactor"].AsFloat);
		highAttackMaxIncreaseBonus = Mathf.Max(0, node["highAttackMaxIncreaseBonus"].AsFloat);
	}

	/// <summary>
	/// Four slots are counted: an empty slot adds 1, an item adds tier + 1. All empty gives
	/// 4/4*10+5 = 15. Tiers 0-3 give 10/4*10+5 = 30. activeEquipment needs at least 4 entries.
	/// </summary>
	public int ComputeEstimatedCharacterLevel(CharacterSaveState state) {
		int tierSum = 0;

		for (int i = 0; i < 4; ++i)
		{
			EquipmentData item = state.activeEquipment[i];

			if (item == null)
			{
				tierSum += 1;
			} else {
				tierSum += state.activeEquipment[i].tier + 1;
			}
		}

		float levelf = (((float)tierSum / 4) * 10) + 5;
		return Mathf.RoundToInt(levelf);
	}
	
	/// <summary>
	/// percentage is clamped to 0-1 and the result is at least minDamage, e.g. 250 max health at
	/// 0.1 gives 25.
	/// </summary>
	public float ComputePercentageDamage(float maxHealth, float percentage)
	{
		percentage = Mathf.Clamp01(percentage);
		float damage = Mathf.Max(minDamage, maxHealth * percentage);
		damage = Mathf.Round(damage);
		
		return damage;
	}

	public float ComputeDamage(float attackPower, float defensePower, float externalRatio = 1f)
	{
			// need to use floats for this section
		float determiner = 1;

		// When attack is at most defence, the determiner falls from 1 by 0.85 per 10 points of
		// gap, e.g. 10 vs 30 gives 0.85^2 = 0.7225.
		if (attackPower <= defensePower)
		{
			determiner = Mathf.Pow(lowTierAttackDecreaseFactor, (defensePower - attackPower) / attackModifierTierRange);
		} else {
			// When attack beats defence, the determiner is 1.75 - 0.75*0.65^(gap/10). It rises
			// from 1 toward 1.75, e.g. a gap of 10 gives 1.2625.
			determiner = Mathf.Pow(highTierAttackIncreaseFactor, (attackPower - defensePower) / attackModifierTierRange) * -highAttackMaxIncreaseBonus + (1 + highAttackMaxIncreaseBonus);
		}

		// actual damage computation

		float possibleDamage = baseDamage + (attackPower * damageIncreasePerAttackPoint);
		// With defaults, 30 attack vs 20 defence gives (-4 + 24) * 1.2625 = 25.25, which rounds to
		// 25. The minDamage floor applies before rounding, and Mathf.Round sends .5 to the even
		// number.
		float actualDamage = Mathf.Max(minDamage, possibleDamage * determiner * externalRatio);

		actualDamage = Mathf.Round(actualDamage);

		return actualDamage;
	}
}
