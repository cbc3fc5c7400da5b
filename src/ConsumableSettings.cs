/*
 * Holds tuning values for three consumables (healing potion, bomb and invulnerability potion) and
 * fills them from a JSON node. ConsumableSettings creates the three settings objects with
 * constructor defaults. Load then passes each object its own child node by key, and every value is
 * clamped into a valid range as it is read. EditFilename and ConfigurationKey give a file path and
 * a key for this part of the configuration.
 */
using SimpleJSON;
using UnityEngine;

[System.Serializable]
public class HealingPotionSettings
{
	protected int capacity;
	protected float healingPower;
		
	public HealingPotionSettings()
	{
		capacity = 1;
		healingPower = 0.5f;
	}
	
	public int Capacity { get { return capacity; } }
	public float HealingPower { get { return healingPower; } }	
	
	public void LoadFromJSON(JSONNode loadingNode)
	{
		// A capacity of 0 or below becomes 1. Healing power is clamped to the range 0 to 1, so 1.5
		// reads as 1 and -0.2 reads as 0.
		capacity = Mathf.Max(1, loadingNode["capacity"].AsInt);
		healingPower = Mathf.Clamp01(loadingNode["healingPower"].AsFloat);
	}
}

[System.Serializable]
public class BombSettings
{
	protected int capacity;
	protected float fuseDuration;
	
	public BombSettings()
	{
		capacity = 1;
		fuseDuration = 1f;
	}
	
	public int Capacity { get { return capacity; } }
	public float FuseDuration { get { return fuseDuration; } }
	
	public void LoadFromJSON(JSONNode loadingNode)
	{
		capacity = Mathf.Max(1, loadingNode["capacity"].AsInt);
		// Fuse time has a floor of 0.1, so 0 or a negative value becomes 0.1. The JSON key here is
		// written with an underscore, while the healing potion's keys are not.
		fuseDuration = Mathf.Max(0.1f, loadingNode["fuse_duration"].AsFloat);
	}
}

[System.Serializable]
public class InvulnerabilityPotionSettings
{
	protected int capacity;
	protected float duration;
	
	public InvulnerabilityPotionSettings()
	{
		capacity = 1;
		duration = 0.1f;
	}
	
	public int Capacity { get { return capacity; } }
	public float Duration { get { return duration; } }
	
	public void LoadFromJSON(JSONNode loadingNode)
	{
		capacity = Mathf.Max(1, loadingNode["capacity"].AsInt);
		// Duration has the same 0.1 floor as the constructor default, so a value read as 0 gives
		// the default back.
		duration = Mathf.Max(0.1f, loadingNode["duration"].AsFloat);
	}
}

[System.Serializable]
public class ConsumableSettings
{
	public static readonly string EditFilename = "Project/Content/Configurations/consumable_settings.txt";
	public static readonly string ConfigurationKey = "consumables";
	
	protected BombSettings bombSettings;
	protected HealingPotionSettings healingPotionSettings;
	protected InvulnerabilityPotionSettings invulnerabilityPotionSettings;
	
	public BombSettings BombSettings { get { return bombSettings; } }
	public HealingPotionSettings HealingPotionSettings { get { return healingPotionSettings; } }
	public InvulnerabilityPotionSettings InvulnerabilityPotionSettings { get { return invulnerabilityPotionSettings; } }
	
	public ConsumableSettings()
	{
		bombSettings = new BombSettings();
		healingPotionSettings = new HealingPotionSettings();
		invulnerabilityPotionSettings = new InvulnerabilityPotionSettings();
	}
	
	/// <summary>
	/// Each sub-object reads the child node under its key, and the node's clamped values replace
	/// the constructor defaults.
	/// </summary>
	public void Load(JSONNode node)
	{
		bombSettings.LoadFromJSON(node["bomb"]);
		healingPotionSettings.LoadFromJSON(node["healingPotion"]);
		invulnerabilityPotionSettings.LoadFromJSON(node["invulnerabilityPotion"]);
	}
}
