using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Keeps track of the current state of the expedition, such as what kind of heroes you are
/// taking with you, the amount of gold you have collected, how many monsters you killed, etc.
/// </summary>
[Serializable]
public class ExpeditionState
{
	// How much did the current expedition cost
	public int expeditionCost;

	// Amount of gold collected in the arena, will be added to inventory if expedition ends
	public int goldCollected;

	// Amount of gems collected in the arena, will be added to inventory if expedition ends
	public int gemCollected;

	// Amount of monsters killed by the player in the arena
	public int monstersKilled;

	// Key to the arena pack bundle for the current ongoing expedition
	public string currentLevelPack;

	// Index of the current level in the pack, starting from 0
	public int currentLevelIndex;

	// Current hero chosen to go on expedition
	public HeroClass selectedHero;
	
	// List of macguffin ids collected during expedition
	public List<int> macGuffinsCollected;
	
	// This is true if the expedition has started. Use hasStarted property to read this in the game
	protected bool hasStarted;

	// User unlockable item started the level
	public List<EquipmentData> unlockableOnStart;

	/// <summary>
	/// The lists are created first because StartExpedition clears macGuffinsCollected. The start
	/// and end pair then leaves the "main" pack, level index 0, zeroed counters and the Tank hero,
	/// with hasStarted false.
	/// </summary>
	public ExpeditionState()
	{
		macGuffinsCollected = new List<int>();
		unlockableOnStart = new List<EquipmentData>();
		
		StartExpedition("main", false);
		EndExpedition();
	}

	// Current level index as a human readable number (ie it stars at 1 instead of 0)
	public string ReadableLevelIndex
	{
		// Shifts the 0-based index by one, so index 2 reads as "3".
		get { return (currentLevelIndex + 1).ToString(); }
	}

	// Returns bool if expedition is ongoing
	public bool HasStartedExpedition
	{
		get
		{
			return hasStarted;
		}
	}
	/// <summary>
	/// Starts the expedition for a given level pack.
	/// </summary>
	public void StartExpedition(string levelPackName, bool preserveState = false)
	{
		// The pack and level index reset even when preserveState is true. Only the counters, the
		// hero and the macguffin list are kept.
		currentLevelPack = levelPackName;
		currentLevelIndex = 0;
		hasStarted = true;
		
		if (!preserveState)
		{
			goldCollected = 0;
			gemCollected = 0;
			monstersKilled = 0;
			selectedHero = HeroClass.Tank;
			macGuffinsCollected.Clear();
		}
	}

	/// <summary>
	/// Resumes an expedition that was already started.
	/// </summary>
	public void ResumeExpedition()
	{
		hasStarted = true;
	}

	/// <summary>
	/// Ends the expedition.
	/// </summary>
	public void EndExpedition()
	{
		hasStarted = false;
	}

	/// <summary>
	/// unlockableOnStart is not written here and not read in FromJSON, so it is not part of the
	/// saved state.
	/// </summary>
	public JSONNode ToJSON()
	{
		JSONNode node = new JSONClass();

		node["expeditionCost"] = new JSONData(expeditionCost);
		node["hasStarted"] = new JSONData(hasStarted);
		node["goldCollected"] = new JSONData(goldCollected);
		node["gemCollected"] = new JSONData(gemCollected);
		node["selectedHero"] = new JSONData(selectedHero.ToString());
		node["monstersKilled"] = new JSONData(monstersKilled);
		node["currentLevelIndex"] = new JSONData(currentLevelIndex);
		node["currentLevelPack"] = new JSONData(currentLevelPack);
	
		JSONNode jsonMacGuffins = new JSONArray();
		for (int i = 0; i < macGuffinsCollected.Count; i++)
		{
			jsonMacGuffins[i] = new JSONData(macGuffinsCollected[i]);
		}
		node["macGuffinsCollected"] = jsonMacGuffins;
		
		return node;
	}

	public void FromJSON(JSONNode node)
	{
		// A save without expeditionCost loads it as 0.
		if (node["expeditionCost"] != null)
		{
			expeditionCost = node["expeditionCost"].AsInt;
		}
		else
		{
			expeditionCost = 0;
		}

		hasStarted = node["hasStarted"].AsBool;
		goldCollected = node["goldCollected"].AsInt;
		gemCollected = node["gemCollected"].AsInt;
		monstersKilled = node["monstersKilled"].AsInt;
		currentLevelIndex = node["currentLevelIndex"].AsInt;
		currentLevelPack = (string)node["currentLevelPack"];

		// A hero name that Enum.Parse rejects falls back to Tank.
		try
		{
			selectedHero = (HeroClass)Enum.Parse(typeof(HeroClass), (string)node["selectedHero"]);
		}
		catch (ArgumentException)
		{
			selectedHero = HeroClass.Tank;
		}

		// Ids the macguffin catalogue does not return are dropped with a warning, so
		// MainEngine.MacGuffins must be loaded before this runs.
		macGuffinsCollected.Clear();
		if (node["macGuffinsCollected"] != null)
		{
			JSONArray macjson = node["macGuffinsCollected"].AsArray;
			for (int i = 0; i < macjson.Count; i++)
			{
				int id = macjson[i].AsInt;
				if (MainEngine.MacGuffins.GetMacGuffin(id) != null)
				{
					macGuffinsCollected.Add(id);
				}
				else
				{
					UnityEngine.Debug.LogWarning(string.Format("Unknown MacGuffin {0} in expedition state, ignoring", id));
				}
			}
		}
	}
}
