/*
 * Defines equipment items read from JSON, and a store that holds and queries them.
 * EquipmentStore.Load builds one EquipmentData for each supported array entry and tracks the
 * highest tier it sees, and the query methods filter that list by class, slot and tier. Each item
 * checks its unlock state against the shared MainEngine.PlayerProgress, using its table of
 * required item ids and counts. An item can also swap sprite textures on a hero's bone animation
 * to show itself. Most queries return lazy LINQ sequences, so they read player progress only when
 * they are enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class EquipmentData
{
	public int uid;
	public string name;
	public string description;
	public int goldCost;
	public HeroClass heroClass;
	public EquipmentSlot slotType;
	public int tier;
	public string iconSpriteName;
	public string useAtlasName;

	public EquipmentBoost boost1;
	public EquipmentBoost boost2;
	
	/// <summary>
	/// Maps a required item id to the count the player must hold to unlock this item. It stays
	/// empty when the JSON has no unlock array.
	/// </summary>
	public System.Collections.Generic.Dictionary<int,int> unlock;
	
	public EquipmentData(JSONNode node)
	{
		uid = node["uid"].AsInt;
		name = node["name"].Value;
		// Text fields are turned into enums by the helper methods below, and each helper has a
		// fallback for unknown text.
		heroClass = HeroClassFromString(node["hero_class"].Value);
		slotType = SlotFromString(node["slot"].Value);
		tier = node["tier"].AsInt;
		goldCost = node["goldCost"].AsInt;
		description = node["description"].Value;
		
		iconSpriteName = node["icon_sprite"].Value;
		useAtlasName = node["use_atlas"].Value;
		
		// Both boosts are written field by field. An unknown type string leaves a boost as None,
		// with its power still read.
		boost1.type = BoostTypeFromString( node["boost1_type"].Value );
		boost1.power = node["boost1_value"].AsFloat;
		boost2.type = BoostTypeFromString( node["boost2_type"].Value );
		boost2.power = node["boost2_value"].AsFloat;
		
		unlock = new System.Collections.Generic.Dictionary<int,int>();
		JSONArray unlockArray = node["unlock"].AsArray;
		if(unlockArray != null)
		{
			foreach(JSONNode unlockNode in unlockArray.Childs)
			{
				// Dictionary.Add throws if the same id appears twice in one unlock array.
				unlock.Add(unlockNode["id"].AsInt, unlockNode["count"].AsInt);
			}
		}
	}
	
	public override string ToString ()
	{
	    return name + ": " + heroClass + " " + slotType + " " + tier;
	}
	
	/// <summary>
	/// Matching ignores case, so "TANK" and "tank" both give Tank. Any other text also gives Tank.
	/// </summary>
	public HeroClass HeroClassFromString(string str)
	{
		if(str.Equals("tank", System.StringComparison.OrdinalIgnoreCase))
			return HeroClass.Tank;
		if(str.Equals("range", System.StringComparison.OrdinalIgnoreCase))
			return HeroClass.Range;
		if(str.Equals("magic", System.StringComparison.OrdinalIgnoreCase))
			return HeroClass.Magic;
		return HeroClass.Tank;
	}
	
	/// <summary>
	/// Uses the same case-insensitive matching. Unknown slot text falls back to Body.
	/// </summary>
	public EquipmentSlot SlotFromString(string str)
	{
		if(str.Equals("mainHand", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentSlot.MainHand;
		if(str.Equals("body", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentSlot.Body;
		if(str.Equals("head", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentSlot.Head;
		if(str.Equals("offHand", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentSlot.OffHand;
		return EquipmentSlot.Body;
	}
	
	/// <summary>
	/// Unknown boost text gives None instead of failing.
	/// </summary>
	public EquipmentBoostType BoostTypeFromString(string str)
	{
		if(str.Equals("attack", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentBoostType.AttackPower;
		if(str.Equals("defense", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentBoostType.DefensePower;
		if(str.Equals("health", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentBoostType.Health;
		if(str.Equals("block", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentBoostType.BlockChance;
		if(str.Equals("crit", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentBoostType.CriticalFactor;
		if(str.Equals("magic", System.StringComparison.OrdinalIgnoreCase))
			return EquipmentBoostType.MagicPower;
		return EquipmentBoostType.None;
	}
	
	/// <summary>
	/// boost1 is checked first, so when both boosts share a type only boost1's power is returned.
	/// Example: with boost1 attack 5 and boost2 health 10, Health gives 10 and MagicPower gives 0.
	/// </summary>
	public float GetBoostValue(EquipmentBoostType boostType)
	{
		if(boost1.type == boostType)
			return boost1.power;
		if(boost2.type == boostType)
			return boost2.power;
		return 0f;
	}
	
	public bool IsUnlocked()
	{
		// Unlock state is kept in the player's progress, not in this object, so the result changes
		// as progress changes.
		return MainEngine.PlayerProgress.UnlockedEquipment.Contains(uid);
	}

	/// <summary>
	/// Returns true only when the item is still locked and the player holds at least the required
	/// count of every listed id. With an empty requirement table, any locked item can be unlocked.
	/// </summary>
	public bool CanUnlock()
	{
		if(IsUnlocked())
			return false;

		foreach(int id in unlock.Keys)
		{
			int current = 0;
			// An id the player has never collected counts as 0.
			MainEngine.PlayerProgress.MacGuffins.TryGetValue(id, out current);
			if(current < unlock[id])
				return false;
		}
		return true;
	}


	/// <summary>
	/// Checks whether the item is exactly one collectible short of unlocking, and reports which
	/// collectible through macGuffinId. Items of tier 0 or 1 never qualify. If every requirement is
	/// already met, total stays 0, the method returns false and macGuffinId stays 0.
	/// </summary>
	public bool CanUnlockWithGems(out int macGuffinId)
	{
		macGuffinId = 0;
		if(IsUnlocked())
			return false;

		if(tier <= 1)
			return false;
		int total = 0;
		foreach(int id in unlock.Keys)
		{
			int current = 0;
			MainEngine.PlayerProgress.MacGuffins.TryGetValue(id, out current);

			// diff is how many of this id are still missing. A surplus gives a negative diff,
			// which is skipped and does not offset a shortfall of another id.
			int diff = unlock[id]-current;
			if(diff > 0)
				total += diff;

			// Keeps the id that is one short. A later id that is also one short overwrites it, and
			// total then becomes 2.
			if(diff == 1)
				macGuffinId = id;

			// Being two or more short of any single id rules the item out at once.
			if(diff > 1)
				return false;
		}

		// Example: the item needs {3:2, 7:1} and the player holds {3:2}. The diffs are 0 and 1,
		// total is 1, macGuffinId is 7, and the result is true. If the player holds {3:1} instead,
		// there are two shortfalls of 1, total is 2 and the result is false, with macGuffinId
		// still set to the last id found one short.
		return total == 1;
	}


	/// <summary>
	/// Picks bones by slot and hero class. When useAtlasName is that class's base atlas for the
	/// slot, each listed bone gets its own texture restored. Otherwise each texture in the base
	/// atlas is swapped for the texture of the same name in useAtlasName, so a replacement atlas
	/// must contain every listed texture name. Every branch then stops and replays the animation. A
	/// slot and class pair with no case does nothing.
	/// </summary>
	public void ApplyTextureOnCharacter(SmoothMoves.BoneAnimation animation)
	{
		switch(slotType)
		{
			case EquipmentSlot.Head:
				switch(heroClass)
				{
					case HeroClass.Tank:
						if(useAtlasName == "HeroKnightHead001")
						{
							animation.RestoreBoneTexture("Helmet");
						}
						else
						{
							animation.SwapBoneTexture("Helmet", "HeroKnightHead001",		"helmet", useAtlasName, "helmet");
						}
						// Stop followed by Play restarts the animation after its textures change.
						// Each branch below repeats this step.
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Range:
						// The Face bone needs two swaps, one for the open head texture and one for
						// the closed head texture, but only a single restore.
						if(useAtlasName == "HeroArcherHead001")
						{
							animation.RestoreBoneTexture("Face");
							animation.RestoreBoneTexture("Front");
							animation.RestoreBoneTexture("Behind");
						}
						else
						{
							animation.SwapBoneTexture("Face", "HeroArcherHead001", 		"head", useAtlasName, "head");
							animation.SwapBoneTexture("Face", "HeroArcherHead001", 		"headClosed", useAtlasName, "headClosed");
							animation.SwapBoneTexture("Front", "HeroArcherHead001", 	"headFront", useAtlasName, "headFront");
							animation.SwapBoneTexture("Behind", "HeroArcherHead001", 	"headBack", useAtlasName, "headBack");
						}
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Magic:
						if(useAtlasName == "HeroWizardHead001")
						{
							animation.RestoreBoneTexture("Beard");
							animation.RestoreBoneTexture("Hat");
							animation.RestoreBoneTexture("Nose");
							animation.RestoreBoneTexture("Skull");
							animation.RestoreBoneTexture("Hair (Back)");
						}
						else
						{
							animation.SwapBoneTexture("Beard", "HeroWizardHead001",		"beard", useAtlasName, "beard");
							animation.SwapBoneTexture("Hat", "HeroWizardHead001",		"hat", useAtlasName, "hat");
							animation.SwapBoneTexture("Nose", "HeroWizardHead001",		"nose", useAtlasName, "nose");
							animation.SwapBoneTexture("Skull", "HeroWizardHead001",		"head", useAtlasName, "head");
							animation.SwapBoneTexture("Hair (Back)", "HeroWizardHead001",		"hairBack", useAtlasName, "hairBack");
						}
						animation.Stop();
						animation.Play();
						break;
				}
				break;
			case EquipmentSlot.Body:
				switch(heroClass)
				{
					// In each class branch, the restore list names the same bones as the swap
					// list, so a bone added to or removed from one list must also change in the
					// other.
					case HeroClass.Tank:
						if(useAtlasName == "HeroKnightBody001")
						{
							animation.RestoreBoneTexture("Breastplate");
							animation.RestoreBoneTexture("ArmL");
							animation.RestoreBoneTexture("ArmR");	
							animation.RestoreBoneTexture("Cape");
							animation.RestoreBoneTexture("LegL");
							animation.RestoreBoneTexture("LegR");
							animation.RestoreBoneTexture("FootL");
							animation.RestoreBoneTexture("FootR");
							animation.RestoreBoneTexture("Gauntlet");
						}
						else
						{
							animation.SwapBoneTexture("Breastplate", "HeroKnightBody001",		"breastplate", useAtlasName, "breastplate");
							animation.SwapBoneTexture("ArmL", "HeroKnightBody001",		"armLeft", useAtlasName, "armLeft");
							animation.SwapBoneTexture("ArmR", "HeroKnightBody001",		"armRight", useAtlasName, "armRight");				
							animation.SwapBoneTexture("Cape", "HeroKnightBody001",		"cape", useAtlasName, "cape");
							animation.SwapBoneTexture("LegL", "HeroKnightBody001",		"legLeft", useAtlasName, "legLeft");
							animation.SwapBoneTexture("LegR", "HeroKnightBody001",		"legRight", useAtlasName, "legRight");
							animation.SwapBoneTexture("FootL", "HeroKnightBody001",		"footLeft", useAtlasName, "footLeft");
							animation.SwapBoneTexture("FootR", "HeroKnightBody001",		"footRight", useAtlasName, "footRight");
							animation.SwapBoneTexture("Gauntlet", "HeroKnightBody001",		"gauntlet", useAtlasName, "gauntlet");
						}
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Range:
						if(useAtlasName == "HeroArcherBody001")
						{
							animation.RestoreBoneTexture("Torso");
							animation.RestoreBoneTexture("Scarf");
							animation.RestoreBoneTexture("ArmLeft");
							animation.RestoreBoneTexture("ForearmLeft");
							animation.RestoreBoneTexture("HandLeft");				
							animation.RestoreBoneTexture("ArmRight");
							animation.RestoreBoneTexture("ForearmRight");
							animation.RestoreBoneTexture("HandRight");
							animation.RestoreBoneTexture("Cloth Front");
							animation.RestoreBoneTexture("Cloth Back");
							animation.RestoreBoneTexture("LegLeft");
							animation.RestoreBoneTexture("LegRight");
							animation.RestoreBoneTexture("FootLeft");
							animation.RestoreBoneTexture("FootRight");
						}
						else
						{
							animation.SwapBoneTexture("Torso", "HeroArcherBody001",		"torso", useAtlasName, "torso");
							animation.SwapBoneTexture("Scarf", "HeroArcherBody001",		"scarf", useAtlasName, "scarf");
							animation.SwapBoneTexture("ArmLeft", "HeroArcherBody001",		"armLeft", useAtlasName, "armLeft");
							animation.SwapBoneTexture("ForearmLeft", "HeroArcherBody001",		"forearmLeft", useAtlasName, "forearmLeft");
							animation.SwapBoneTexture("HandLeft", "HeroArcherBody001",		"handLeft", useAtlasName, "handLeft");				
							animation.SwapBoneTexture("ArmRight", "HeroArcherBody001",		"armRight", useAtlasName, "armRight");
							animation.SwapBoneTexture("ForearmRight", "HeroArcherBody001",		"forearmRight", useAtlasName, "forearmRight");
							animation.SwapBoneTexture("HandRight", "HeroArcherBody001",		"handRight", useAtlasName, "handRight");
							animation.SwapBoneTexture("Cloth Front", "HeroArcherBody001",		"frontCloth", useAtlasName, "frontCloth");
							animation.SwapBoneTexture("Cloth Back", "HeroArcherBody001",		"backCloth", useAtlasName, "backCloth");
							animation.SwapBoneTexture("LegLeft", "HeroArcherBody001",		"legLeft", useAtlasName, "legLeft");
							animation.SwapBoneTexture("LegRight", "HeroArcherBody001",		"legRight", useAtlasName, "legRight");
							animation.SwapBoneTexture("FootLeft", "HeroArcherBody001",		"footLeft", useAtlasName, "footLeft");
							animation.SwapBoneTexture("FootRight", "HeroArcherBody001",		"footRight", useAtlasName, "footRight");						
						}
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Magic:
						if(useAtlasName == "HeroWizardBody001")
						{
							animation.RestoreBoneTexture("Body");
							animation.RestoreBoneTexture("Belt");
							animation.RestoreBoneTexture("Arm Left");
							animation.RestoreBoneTexture("Forearm Left");
							animation.RestoreBoneTexture("Hand Left");				
							animation.RestoreBoneTexture("Arm Right");
							animation.RestoreBoneTexture("Forearm Right");
							animation.RestoreBoneTexture("Hand Right");
							animation.RestoreBoneTexture("Leg Left");
							animation.RestoreBoneTexture("Leg Right");	
						}
						else
						{
							animation.SwapBoneTexture("Body", "HeroWizardBody001",		"body", useAtlasName, "body");
							animation.SwapBoneTexture("Belt", "HeroWizardBody001",		"belt", useAtlasName, "belt");
							animation.SwapBoneTexture("Arm Left", "HeroWizardBody001",		"armLeft", useAtlasName, "armLeft");
							animation.SwapBoneTexture("Forearm Left", "HeroWizardBody001",		"foreArmLeft", useAtlasName, "foreArmLeft");
							animation.SwapBoneTexture("Hand Left", "HeroWizardBody001",		"handLeft", useAtlasName, "handLeft");				
							animation.SwapBoneTexture("Arm Right", "HeroWizardBody001",		"armRight", useAtlasName, "armRight");
							animation.SwapBoneTexture("Forearm Right", "HeroWizardBody001",		"foreArmRight", useAtlasName, "foreArmRight");
							animation.SwapBoneTexture("Hand Right", "HeroWizardBody001",		"handRight", useAtlasName, "handRight");
							animation.SwapBoneTexture("Leg Left", "HeroWizardBody001",		"legLeft", useAtlasName, "legLeft");	
							animation.SwapBoneTexture("Leg Right", "HeroWizardBody001",		"legRight", useAtlasName, "legRight");				
						}
						animation.Stop();
						animation.Play();
						break;
				}
				break;
			case EquipmentSlot.MainHand:
				switch(heroClass)
				{
					case HeroClass.Tank:
						if(useAtlasName == "HeroKnightMain001")
						{
							animation.RestoreBoneTexture("Weapon");
						}
						else
						{
							animation.SwapBoneTexture("Weapon", "HeroKnightMain001",			"sword", useAtlasName, "sword");
						}
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Range:
						if(useAtlasName == "HeroArcherMain001")
						{
							animation.RestoreBoneTexture("String Top");
							animation.RestoreBoneTexture("String Bottom");
							animation.RestoreBoneTexture("Middle Handle");
							animation.RestoreBoneTexture("Bow Top");
							animation.RestoreBoneTexture("Bow Bottom");				
						}
						else
						{
							animation.SwapBoneTexture("String Top", "HeroArcherMain001",			"mainStringTop", useAtlasName, "mainStringTop");
							animation.SwapBoneTexture("String Bottom", "HeroArcherMain001",		"mainStringBottom", useAtlasName, "mainStringBottom");
							animation.SwapBoneTexture("Middle Handle", "HeroArcherMain001",			"mainHandle", useAtlasName, "mainHandle");
							animation.SwapBoneTexture("Bow Top", "HeroArcherMain001",			"mainTop", useAtlasName, "mainTop");
							animation.SwapBoneTexture("Bow Bottom", "HeroArcherMain001",		"mainBottom", useAtlasName, "mainBottom");
						}
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Magic:
						if(useAtlasName == "HeroWizardMain001")
						{
							animation.RestoreBoneTexture("Main");
						}	
						else
						{
							animation.SwapBoneTexture("Main", "HeroWizardMain001",		"main", useAtlasName, "main");
						}
						animation.Stop();
						animation.Play();
						break;
				}
				break;
			case EquipmentSlot.OffHand:
				switch(heroClass)
				{
					case HeroClass.Tank:
						if(useAtlasName == "HeroKnightOff001")
						{
							animation.RestoreBoneTexture("Shield");
						}
						else
						{
							animation.SwapBoneTexture("Shield", "HeroKnightOff001", 		"shield", useAtlasName, "shield");
						}
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Range:
						if(useAtlasName == "HeroArcherOff001")
						{
							animation.RestoreBoneTexture("Quiver");
							animation.RestoreBoneTexture("Arrow");
						}
						else
						{
							animation.SwapBoneTexture("Quiver", "HeroArcherOff001", 		"offQuiver", useAtlasName, "offQuiver");
							animation.SwapBoneTexture("Arrow", "HeroArcherOff001", 			"offArrow", useAtlasName, "offArrow");					
						}
						animation.Stop();
						animation.Play();
						break;
					case HeroClass.Magic:
						if(useAtlasName == "HeroWizardOff001")
						{
							animation.RestoreBoneTexture("Off");
						}
						else
						{
							animation.SwapBoneTexture("Off", "HeroWizardOff001",		"off", useAtlasName, "off");
						}
						animation.Stop();
						animation.Play();
						break;
				}
				break;
		}
	}
}

[System.Serializable]
public class EquipmentStore
{
	public static readonly string EditFilename = "Project/Content/Configurations/equipment.txt";
	public static readonly string ConfigurationKey = "equipment";
	
	/// <summary>
	/// Holds every loaded item in load order. Callers receive single items, copies of the list or
	/// filtered sequences, never this list itself.
	/// </summary>
	protected List<EquipmentData> equipments;
	/// <summary>
	/// The largest tier among items added by the latest Load call, or 0 if none were added.
	/// </summary>
	public int HighestTier { get; protected set; }

	public EquipmentStore()
	{
		equipments = new List<EquipmentData>();
	}
	
	public void Load(JSONNode node)
	{
		// HighestTier is reset here, but equipments is not cleared, so repeated calls append to
		// the items already held.
		HighestTier = 0;
		for(int i = 0; i < node.Count; i++)
		{
			JSONNode loadingNode = node[i];
			// Entries that fail the version check are skipped and do not count toward HighestTier.
			if(GameConfiguration.IsVersionSupported(loadingNode))
			{
				EquipmentData data = new EquipmentData(loadingNode);
				if(data.tier > HighestTier)
					HighestTier = data.tier;
				equipments.Add(data);
			}
		}
	}
	
	public bool IsEquipped(int uid)
	{
		return IsEquipped(GetEquipement(uid));
	}
	
	public bool IsEquipped(EquipmentData data)
	{
		// Indexes the save states by hero class and the active gear by slot, both as integers, so
		// the enum values must line up with those arrays. The comparison is by reference to the
		// stored item object.
		return MainEngine.PlayerProgress.CharacterSaveStates[(int)data.heroClass].activeEquipment[(int)data.slotType] == data;
	}
	
	public List<EquipmentData> GetAllEquipment()
	{
		// Returns a new list, so adding to it or removing from it leaves the store unchanged. The
		// items themselves are shared.
		return new List<EquipmentData>(equipments);
	}
	
	public EquipmentData GetEquipement(int uid)
	{
		// Returns the first item with this uid, or null if there is none.
		return equipments.Where( equip => equip.uid == uid ).FirstOrDefault();
	}
	
	public IEnumerable<EquipmentData> GetAllUnlockableEquipment()
	{
		// This sequence is lazy: CanUnlock runs on each enumeration, against the player progress
		// at that moment.
		return equipments.Where(equip => equip.CanUnlock() );
	}
	
	public IEnumerable<EquipmentData> GetUnlockableEquipmentForClass(HeroClass heroClass)
	{
		return equipments.Where(equip => ( equip.heroClass == heroClass && equip.CanUnlock() ) );
	}
	
	/// <summary>
	/// Matches on slot only, so items of every class in that slot are returned.
	/// </summary>
	public IEnumerable<EquipmentData> GetAllEquipmentForSlot(EquipmentSlot slot)
	{
		return equipments.Where(equip => (equip.slotType == slot ) );
	}

	public IEnumerable<EquipmentData> GetAllEquipmentForClass(HeroClass heroClass)
	{
		return equipments.Where(equip => (equip.heroClass == heroClass ) );
	}

	public IEnumerable<EquipmentData> GetAllEquipmentForTier(int tier)
	{
		return equipments.Where(equip => (equip.tier == tier ) );
	}
	
	public IEnumerable<EquipmentData> GetAllEquipmentForClassAndSlot(HeroClass heroClass, EquipmentSlot slot)
	{
		return equipments.Where(equip => ( equip.heroClass == heroClass && equip.slotType == slot ) );
	}

	public IEnumerable<EquipmentData> GetAllEquipmentForClassInTier(HeroClass heroClass, int tier)
	{
		return equipments.Where(equip => ( equip.heroClass == heroClass && equip.tier == tier ) );
	}

	public IEnumerable<EquipmentData> GetAllEquipmentForClassInTierForSlot(HeroClass heroClass, int tier, EquipmentSlot slot)
	{
		return equipments.Where(equip => ( equip.heroClass == heroClass && equip.tier == tier && equip.slotType == slot ) );
	}

	/// <summary>
	/// Tier 0 marks basic gear in these queries.
	/// </summary>
	public IEnumerable<EquipmentData> GetBasicGearForClass(HeroClass heroClass)
	{
		return equipments.Where(equip => ( equip.heroClass == heroClass && equip.tier == 0 ) );
	}

	public EquipmentData GetBasicGearForClassAndSlot(HeroClass heroClass, EquipmentSlot slot)
	{
		// Returns null when the class has no tier 0 item in that slot.
		return equipments
			.Where(equip => ( equip.heroClass == heroClass && equip.slotType == slot && equip.tier == 0 ) )
			.FirstOrDefault();
	}

	public bool CanUnlockEquipmentForClassAndTier(HeroClass heroClass, int tier)
	{
		// Stops at the first item that can be unlocked. Returns false when the class has no items
		// in that tier.
		var gear = equipments.Where(equip => (equip.heroClass == heroClass && equip.tier == tier) );
		foreach (EquipmentData equip in gear)
		{
			if(equip.CanUnlock())
			{
				return true;
			}
		}
		return false;
	}
}
