/*
 * Holds one character's saved state: a name, current health and two fixed sets of four equipment
 * slots, plus six stat totals derived from the active slots. ToJSON writes only health, name and
 * equipment uids, so FromJSON ends with CalculateStats to rebuild the stats from the loaded items.
 */
using System;
using SimpleJSON;

[Serializable]
public class CharacterSaveState
{
	public float currentHealth;
	
	public EquipmentData[] activeEquipment;
	
	public EquipmentData[] customEquipment;
	
	public string name;
	
	public float maxHealth;
	public float attack;
	public float defense;
	public float blockChance;
	public float criticalFactor;
	public float magicPower;
	
	public CharacterSaveState()
	{
		name = string.Empty;
		
		currentHealth = 0;
		
		// Each set has four slots, and null marks an empty slot, which ToJSON writes as -1.
		activeEquipment = new EquipmentData[4];
		customEquipment = new EquipmentData[4];
		
		for(int i = 0; i < 4; i++)
		{	
			activeEquipment[i] = null;
			customEquipment[i] = null;
		}
	}
	
	/// <summary>
	/// Resets every total to zero and then sums each boost type over the non-null active items, so
	/// calling it twice gives the same result. Example: items with Health boosts of 10 and 5 and
	/// two empty slots give a maxHealth of 15. Custom equipment is not counted.
	/// </summary>
	public void CalculateStats()
	{
		maxHealth = 0;
		attack = 0;
		defense = 0;
		blockChance = 0;
		criticalFactor = 0;
		magicPower = 0;
		
		foreach(EquipmentData equipmentData in activeEquipment)
		{
			if(equipmentData == null)
				continue;
			
			maxHealth += equipmentData.GetBoostValue(EquipmentBoostType.Health);
			attack += equipmentData.GetBoostValue(EquipmentBoostType.AttackPower);
			defense += equipmentData.GetBoostValue(EquipmentBoostType.DefensePower);
			blockChance += equipmentData.GetBoostValue(EquipmentBoostType.BlockChance);
			criticalFactor += equipmentData.GetBoostValue(EquipmentBoostType.CriticalFactor);
			magicPower += equipmentData.GetBoostValue(EquipmentBoostType.MagicPower);
		}
	}
	
	public void RefillHealth()
	{
		currentHealth = maxHealth;
	}
	
	public JSONNode ToJSON()
	{
		JSONNode node = new JSONClass(); 
		
		node["currentHealth"] = new JSONData(currentHealth);
		node["name"] = new JSONData(name);
		
		node["activeEquipment"] = new JSONArray();
		node["customEquipment"] = new JSONArray();
		
		for(int i = 0; i < activeEquipment.Length; i++)
		{
			node["activeEquipment"][i] = new JSONData(activeEquipment[i] != null ? activeEquipment[i].uid : -1);
		}
		
		for(int i = 0; i < customEquipment.Length; i++)
		{
			node["customEquipment"][i] = new JSONData(customEquipment[i] != null ? customEquipment[i].uid : -1);
		}
		
		return node;
	}
	
	public void FromJSON( JSONNode node )
	{
		name = node["name"].Value;
		currentHealth = node["currentHealth"].AsFloat;
		
		// Always builds four slots here, whatever length was saved. A uid of -1 maps back to null,
		// and any other uid is looked up in the equipment store.
		activeEquipment = new EquipmentData[4];
		customEquipment = new EquipmentData[4];
	
		for(int i = 0; i < 4; i++)
		{
			int activeEquipmentUID = node["activeEquipment"][i].AsInt;
			activeEquipment[i] = activeEquipmentUID == -1 ? null : MainEngine.Equipments.GetEquipement( activeEquipmentUID );
			
			int customEquipmentUID = node["customEquipment"][i].AsInt;
			customEquipment[i] = customEquipmentUID == -1 ? null : MainEngine.Equipments.GetEquipement( customEquipmentUID );	
		}
		
		CalculateStats();
	}
}
