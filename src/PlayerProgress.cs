/*
 * Owns every saved part of a player's progress and stores it as one JSON string under a single
 * PlayerPrefs key. That progress is three hero states, inventory, unlocked equipment ids, lifetime
 * MacGuffin counts, the expedition and completion states, and a user id. Load either parses that
 * string and hands each sub-object its own node, or builds a default profile and saves it. On
 * success both paths then fill empty gear slots with basic items and recalculate hero stats. Init
 * must run before Load, since Load adds into the collections Init creates. Collecting a MacGuffin
 * updates both the lifetime counts here and the current expedition's list.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Ionic.Zlib;

/// <summary>
/// Hold information detailing the player progress, including which equipment is available to him, which level he reached,
/// etc.
/// </summary>
[Serializable]
public class PlayerProgress
{
	[SerializeField]
	protected CharacterSaveState[] characterSaveStates;

	[SerializeField]
	protected InventoryState inventoryState;

	[SerializeField]
	protected HashSet<int> unlockedEquipment;

	[SerializeField]
	protected Dictionary<int, int> macGuffinsCollected;

	[SerializeField]
	protected ExpeditionState expeditionState;

	[SerializeField]
	protected CompletionState completionState;
	
	[SerializeField]
	protected string uuid = String.Empty;

	public PlayerProgress()
	{
		Init();
	}

	//
	// Properties
	// 

	public CharacterSaveState[] CharacterSaveStates
	{
		get { return characterSaveStates; }
	}

	public CharacterSaveState TankState
	{
		// Index 0 is the tank, 1 the ranger and 2 the mage; Load pairs index i with (HeroClass)i
		// when filling basic gear, so these indices must line up with HeroClass values.
		get { return characterSaveStates[0]; }
	}

	public CharacterSaveState MagicState
	{
		get { return characterSaveStates[2]; }
	}

	public CharacterSaveState RangeState
	{
		get { return characterSaveStates[1]; }
	}

	public InventoryState InventoryState
	{
		get { return inventoryState; }
	}

	public HashSet<int> UnlockedEquipment
	{
		get { return unlockedEquipment; }
	}

	public ExpeditionState ExpeditionState
	{
		get { return expeditionState; }
	}

	public CompletionState CompletionState
	{
		get { return completionState; }
	}
	
	public Dictionary<int, int> MacGuffins
	{
		get { return macGuffinsCollected; }
	}
	
	/// <summary>
	/// Gets the global unique identifier for this player.
	/// </summary>
	public string UUID
	{
		get { return uuid; }
	}

    // Creates all the objects and default values
	private void Init()
	{
		characterSaveStates = new CharacterSaveState[3];
		for (int i = 0; i < characterSaveStates.Length; i++)
		{
			characterSaveStates[i] = new CharacterSaveState();
		}

		inventoryState = new InventoryState();
		unlockedEquipment = new HashSet<int>();
		macGuffinsCollected = new Dictionary<int, int>();
		expeditionState = new ExpeditionState();
		// Passing the current field carries the tutorial-rewards flag across a ClearProgress; on
		// the first Init the field is still null, so the flag starts false.
		completionState = new CompletionState(completionState);
	}

	// Full healing for all characters
	public void RefillAllHealth()
	{
		for (int i = 0; i < characterSaveStates.Length; i++)
		{
			characterSaveStates[i].RefillHealth();
		}
	}

	public void CollectedMacGuffin(int id)
	{
		MacGuffinDescription macGuffin = MainEngine.MacGuffins.GetMacGuffin(id);

		// An unknown id is logged and ignored before any achievement, leaderboard or count is
		// touched.
		if (macGuffin == null)
		{
			Debug.LogError("Trying to collected a MacGuffin that doesn't exits");
			return;
		}

		// handle achievements
		if (macGuffin.tier == 1)
		{
			AchievementHelper.ReportProgress(AchievementHelper.BronzeMacGuffin, 1);
		}
		else if (macGuffin.tier == 2)
		{
			AchievementHelper.ReportProgress(AchievementHelper.SilverMacGuffin, 1);
		}
		else if (macGuffin.tier == 3)
		{
			AchievementHelper.ReportProgress(AchievementHelper.GoldMacGuffin, 1);
		}
		
		AchievementHelper.ReportProgress(AchievementHelper.Collector, 1);
		
		// also report the progress on the macguffins leaderboard
		LeaderboardHelper.AddToScore("YOUR_LEADERBOARD_ID", 1);
		
		// Lifetime counts go up on duplicates, while the expedition list gets one entry per
		// pickup, so collecting id 5 twice gives a count of 2 and two entries of 5.
		if (!macGuffinsCollected.ContainsKey(id))
		{
			macGuffinsCollected[id] = 1;
			expeditionState.macGuffinsCollected.Add(id);
		}
		else
		{
			macGuffinsCollected[id]++;
			expeditionState.macGuffinsCollected.Add(id);
		}
	}

	public void SpendMacGuffin(int id, int count)
	{
		// Subtracts straight from the lifetime count; an id never collected makes the dictionary
		// indexer throw KeyNotFoundException.
		macGuffinsCollected[id] -= count;
	}

	/// <summary>
	/// Clears the player progress and resets all possible values to the default state.
	/// </summary>
	public void ClearProgress()
	{
		// Removing the key first makes the Load below take its default branch, which unlocks
		// tier-0 equipment, picks the device id and saves the fresh profile.
		PlayerPrefs.DeleteKey("mgq_playerprogress");
		Init();
		this.Load();
	}

	/// <summary>
	/// Gives default names to unnamed heroes, recalculates stats, refills all heroes's health,
	/// resets the expedition state and saves the game state.
	/// </summary>
	public void StartNewExpedition(string levelPackName, bool preserveState = false)
	{
		// Only a fresh expedition renames unnamed heroes, recalculates stats, heals and counts
		// toward expeditionCounter; resuming with preserveState skips all of that.
		if (!preserveState)
		{
			if (string.IsNullOrEmpty(MainEngine.PlayerProgress.TankState.name))
			{
				MainEngine.PlayerProgress.TankState.name = LocalizationManager.String("knight_name");
			}

			MainEngine.PlayerProgress.TankState.CalculateStats();
			MainEngine.PlayerProgress.TankState.RefillHealth();

			if (string.IsNullOrEmpty(MainEngine.PlayerProgress.RangeState.name))
			{
				MainEngine.PlayerProgress.RangeState.name = LocalizationManager.String("archer_name");
			}

			MainEngine.PlayerProgress.RangeState.CalculateStats();
			MainEngine.PlayerProgress.RangeState.RefillHealth();

			if (string.IsNullOrEmpty(MainEngine.PlayerProgress.MagicState.name))
			{
				MainEngine.PlayerProgress.MagicState.name = LocalizationManager.String("mage_name");
			}

			MainEngine.PlayerProgress.MagicState.CalculateStats();
			MainEngine.PlayerProgress.MagicState.RefillHealth();
		}

		if (!preserveState)
		{
			// increase expedition counter
			MainEngine.PlayerProgress.CompletionState.expeditionCounter++;
		}

		// StartExpedition resets the level index to 0 in both cases but clears gold, gems, kills
		// and MacGuffins only when preserveState is false; the result is saved right after.
		MainEngine.PlayerProgress.ExpeditionState.StartExpedition(levelPackName, preserveState);
		MainEngine.PlayerProgress.Save();

		// also save achievement state
		AchievementHelper.SaveAchievementProgress();
	}

	/// <summary>
	/// Load player progress from the player preferences.
	/// After loading, fix empty equipment slots with basic items.
	/// </summary>
	public bool Load()
	{
		// load current progress from player preferences
		if (PlayerPrefs.HasKey("mgq_playerprogress"))
		{
			try
			{
				// Sections are read only when present, so a save missing a key keeps that part at
				// its Init default.
				string currentProgressJson = PlayerPrefs.GetString("mgq_playerprogress");
				JSONNode node = JSON.Parse(currentProgressJson);

				if (node["inventoryState"] != null)
				{
					inventoryState.FromJSON(node["inventoryState"]);
				}

				if (node["unlockedEquipment"] != null)
				{
					JSONArray unlockedEquipmentArray = node["unlockedEquipment"].AsArray;
					for (int i = 0; i < unlockedEquipmentArray.Count; i++)
					{
						// Ids are added into the set Init created, so loading twice without Init
						// merges both lists.
						unlockedEquipment.Add(unlockedEquipmentArray[i].AsInt);
					}
				}

				if (node["macGuffinsCollected"] != null)
				{
					JSONArray mcCollected = node["macGuffinsCollected"].AsArray;
					foreach (JSONNode mc in mcCollected.Childs)
					{
						// A repeated id here makes Dictionary.Add throw; like any parse failure it
						// lands in the catch below and Load returns false.
						macGuffinsCollected.Add(mc["id"].AsInt, mc["count"].AsInt);
					}
				}

				if (node["tank"] != null)
				{
					TankState.FromJSON(node["tank"]);
				}

				if (node["magic"] != null)
				{
					MagicState.FromJSON(node["magic"]);
				}

				if (node["range"] != null)
				{
					RangeState.FromJSON(node["range"]);
				}

				if (node["expeditionState"] != null)
				{
					expeditionState.FromJSON(node["expeditionState"]);
				}

				if (node["completionState"] != null)
				{
					completionState.FromJSON(node["completionState"]);
				}

				if (node["uuid"] != null)
				{
					uuid = node["uuid"].Value;
					GlobalFlurryManager.SetUserID(uuid);
				}
				else
				{
					uuid = SystemInfo.deviceUniqueIdentifier;
				}
			}
			catch (Exception)
			{
				// On failure the sections already read stay applied, and returning here skips the
				// basic-gear fill and stat recalculation below.
				Debug.LogError("Failed to read player progress");
                return false;
            }
		}
		else
		{
			// create default progress
			foreach (EquipmentData equipmentData in MainEngine.Equipments.GetAllEquipmentForTier(0))
			{
				// A new profile starts with all tier-0 equipment unlocked and is saved
				// immediately, before the slot fill below runs.
				unlockedEquipment.Add(equipmentData.uid);
			}
			
			uuid = SystemInfo.deviceUniqueIdentifier;
			GlobalFlurryManager.SetUserID(uuid);
			Save();
		}
		
		// fix any slots missing default items
		for (int i = 0; i < 3; i++)
		{
			// Three heroes by four slots: any null slot gets the basic item for (HeroClass)i and
			// (EquipmentSlot)j, so hero and slot indices double as enum values; stats are then
			// recalculated since gear may have changed.
			for (int j = 0; j < 4; j++)
			{
				if (characterSaveStates[i].activeEquipment[j] == null)
				{
					characterSaveStates[i].activeEquipment[j] = MainEngine.Equipments.GetBasicGearForClassAndSlot((HeroClass)i, (EquipmentSlot)j);
				}
			}

			characterSaveStates[i].CalculateStats();
		}

        return true;
    }

	/// <summary>
	/// Saves progress to the player preferences as JSON
	/// </summary>
	public void Save()
	{
        JSONNode node = new JSONClass();
        
        node["inventoryState"] = inventoryState.ToJSON();

        node["unlockedEquipment"] = new JSONArray();
        foreach (var unlockedItem in unlockedEquipment)
        {
            node["unlockedEquipment"].Add(new JSONData(unlockedItem));
        }

        JSONNode jsonArray = new JSONArray();
	
		// Lifetime MacGuffins are written as an array of {id, count} objects, the shape Load reads
		// back.
		foreach (var mac in macGuffinsCollected.Keys)
		{
			JSONNode jsonMac = new JSONClass();
			
			jsonMac["id"] = new JSONData(mac);
			jsonMac["count"] = new JSONData(macGuffinsCollected[mac]);
			
			jsonArray.Add(jsonMac);
		}
	
		node["macGuffinsCollected"] = jsonArray;
		
        node["tank"] = TankState.ToJSON();
        node["magic"] = MagicState.ToJSON();
        node["range"] = RangeState.ToJSON();
        node["expeditionState"] = expeditionState.ToJSON();
        node["completionState"] = completionState.ToJSON();
        // Each key here is read by Load under the same name, so renaming one stops existing saves
        // from loading that part.
        node["uuid"] = uuid;

        // The whole profile is one string under mgq_playerprogress, the same key Load reads and
        // ClearProgress deletes; PlayerPrefs.Save then writes it out.
        PlayerPrefs.SetString("mgq_playerprogress", node.ToString());
        PlayerPrefs.Save();
	}

	/// <summary>
	/// Collects stats relevant to expedition ending and returns them in a dictionary of strings for use in analytics.
	/// </summary>
	public Dictionary<string, string> GetEndExpeditionStats(bool abandoned = false)
	{
		// The level index is reported 1-based.
		Dictionary<string, string> logInfo = new Dictionary<string, string>();
		// Keys are distinct, so Dictionary.Add cannot throw here; Expedition Count comes from the
		// completion state, the rest from the current expedition.
		logInfo.Add("Level Name", MainEngine.GameSceneData.SceneName);
		logInfo.Add("Gold Collected", expeditionState.goldCollected.ToString());
		logInfo.Add("Gem Collected", expeditionState.gemCollected.ToString());
		logInfo.Add("Monsters Killed", expeditionState.monstersKilled.ToString());
		logInfo.Add("Level Index", expeditionState.ReadableLevelIndex);
		logInfo.Add("Expedition Count", completionState.ReadableExpeditionCount);
		logInfo.Add("Abandoned?", abandoned.ToString());
		logInfo.Add("Expedition Cost", expeditionState.expeditionCost.ToString());
		return logInfo;
	}


	/// <summary>
	/// Handles a key value store notification (iCloud)
	/// </summary>
	protected void OnKeyValueStoreDidChange(List<object> changedObject)
	{
		// Only logs; changed values are not merged into the progress.
		Debug.Log("iCloud values changed");
	}
}
