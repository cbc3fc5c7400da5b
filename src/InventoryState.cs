/*
 * Counts the player's bombs and two kinds of potion, each capped by a capacity from the consumable
 * settings. Every refill method changes a count and then saves the whole player progress at once.
 * FromJSON clamps each loaded count to the range 0 to capacity.
 */
using SimpleJSON;
using UnityEngine;

[System.Serializable]
public class InventoryState
{
	public int healingPotionCount;
	public int invulnerabilityPotionCount;
	public int bombCount;
	
	/// <summary>
	/// True only while the count is below capacity, so a full stack reports that no refill is
	/// possible.
	/// </summary>
	public bool CanRefillHealingPotions()
	{
		return healingPotionCount < MainEngine.ConsumableSettings.HealingPotionSettings.Capacity;
	}
	
	public bool CanRefillInvulnerabilityPotions()
	{
		return invulnerabilityPotionCount < MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity;
	}
	
	public bool CanRefillBombs()
	{
		return bombCount < MainEngine.ConsumableSettings.BombSettings.Capacity;
	}
	
	public void RefillHealingPotionCount()
	{
		healingPotionCount = MainEngine.ConsumableSettings.HealingPotionSettings.Capacity;
		MainEngine.PlayerProgress.Save();
	}
	
	public void RefillInvulnerabilityPotionCount()
	{
		invulnerabilityPotionCount = MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity;
		MainEngine.PlayerProgress.Save();
	}
	
	public void RefillBombCount()
	{
		bombCount = MainEngine.ConsumableSettings.BombSettings.Capacity;
		MainEngine.PlayerProgress.Save();
	}
	
	/// <summary>
	/// Adds one but never goes past capacity: with a capacity of 3, a count of 2 becomes 3 and a
	/// count of 3 stays 3.
	/// </summary>
	public void RefillOneBomb()
	{
		bombCount = Mathf.Min(MainEngine.ConsumableSettings.BombSettings.Capacity, bombCount + 1);
		MainEngine.PlayerProgress.Save();
	}
	
	public void RefillOneInvulnerabilityPotion()
	{
		invulnerabilityPotionCount = Mathf.Min(MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity, invulnerabilityPotionCount + 1);
		MainEngine.PlayerProgress.Save();
	}
	
	public void RefillOneHealingPotion()
	{
		healingPotionCount = Mathf.Min(MainEngine.ConsumableSettings.HealingPotionSettings.Capacity, healingPotionCount + 1);
		MainEngine.PlayerProgress.Save();
	}
	
	public JSONNode ToJSON()
	{
		JSONNode node = new JSONClass(); 
		
		node["bombCount"] = new JSONData(bombCount);
		node["healingPotionCount"] = new JSONData(healingPotionCount);
		// The key is invulnerabilityPotion, not the field name. FromJSON reads the same key, so
		// both must change together or saved counts are lost.
		node["invulnerabilityPotion"] = new JSONData(invulnerabilityPotionCount);
		
		return node;
	}
	
	public void FromJSON( JSONNode node )
	{
		// Clamping keeps loaded counts in range: with a capacity of 3, a saved 5 loads as 3 and a
		// saved -1 loads as 0.
		bombCount = Mathf.Clamp( node["bombCount"].AsInt, 0, MainEngine.ConsumableSettings.BombSettings.Capacity );
		healingPotionCount = Mathf.Clamp( node["healingPotionCount"].AsInt, 0, MainEngine.ConsumableSettings.HealingPotionSettings.Capacity );
		invulnerabilityPotionCount = Mathf.Clamp( node["invulnerabilityPotion"].AsInt, 0, MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity );
	}
}
