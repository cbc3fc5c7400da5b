/*
 * Keeps monster stats by monster name, each split into level tiers that are loaded from JSON and
 * sorted by level. GetStatsForLevel picks the tier for a wanted level and reports, through a ref
 * offset, how far that level sits above the tier's base level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

[System.Serializable]
public class MonsterTierStats
{
	protected int level;
	protected float health;
	protected float attack;
	protected float defense;
	protected string spriteName;

	public MonsterTierStats()
	{
		level = 0;
		health = 1.0f;
		attack = 1.0f;
		defense = 0.0f;
		spriteName = string.Empty;
	}

	public int Level
	{
		get { return level; }
	}

	public string SpriteName
	{
		get { return spriteName; }
	}

	public float Health
	{
		get { return health; }
	}

	public float Attack
	{
		get { return attack; }
	}

	public float Defense
	{
		get { return defense; }
	}

	/// <summary>
	/// Health and attack are floored at 1, and level and defense at 0.
	/// </summary>
	public void LoadFromJSON( JSONNode loadingNode )
	{
		level = Mathf.Max( 0, loadingNode["level"].AsInt );
		health = Mathf.Max( 1.0f, loadingNode["health"].AsFloat );
		attack = Mathf.Max( 1.0f, loadingNode["attack"].AsFloat );
		defense = Mathf.Max( 0.0f, loadingNode["defense"].AsFloat );
		spriteName = (string)loadingNode["sprite"];
	}
}

[System.Serializable]
public class MonsterStats
{
	protected List<MonsterTierStats> tiers;
	public MonsterStats()
	{
		tiers = new List<MonsterTierStats>();
	}

	/// <summary>
	/// The incoming offset is added to the wanted level, and on return it holds the distance above
	/// the chosen tier's level. Example with tiers at 0, 10 and 20: wanted 12 gives tier 10 with
	/// offset 2, and wanted 25 gives tier 20 with offset 5. A level below the first tier returns
	/// that tier with a negative offset. With no tiers the result is null and the offset is left
	/// unchanged.
	/// </summary>
	public MonsterTierStats GetStatsForLevel( int wantedMonsterLevel, ref int monsterLevelOffset )
	{
		int wantedOffsetLevel = wantedMonsterLevel + monsterLevelOffset;
		for(int i = 0; i < tiers.Count - 1; ++i)
		{
			if(tiers[i + 1].Level > wantedOffsetLevel)
			{
				monsterLevelOffset = wantedOffsetLevel - tiers[i].Level;
				return tiers[i];
			}
		}
		if(tiers.Count > 0)
		{
			monsterLevelOffset = wantedOffsetLevel - tiers[tiers.Count - 1].Level;
			return tiers[tiers.Count - 1];
		}
		return null;
	}

	public void LoadFromJSON( JSONNode loadingNode )
	{
		for(var i = 0; i < loadingNode.Count; ++i)
		{
			JSONNode tierNode = loadingNode[i];
			if(GameConfiguration.IsVersionSupported( tierNode ))
			{
				MonsterTierStats tierStats = new MonsterTierStats();
				tierStats.LoadFromJSON( tierNode );
				tiers.Add( tierStats );
			}
		}

		// Sorting makes the forward scan in GetStatsForLevel work whatever the JSON order;
		// List.Sort is not stable, so tiers sharing a level may swap places.
		tiers.Sort( delegate( MonsterTierStats tier1, MonsterTierStats tier2 )
		{
			return tier1.Level.CompareTo( tier2.Level );
		} );
	}
}

[System.Serializable]
public class MonsterStore
{
	protected Dictionary<string, MonsterStats> monsters;

	public MonsterStore()
	{
		monsters = new Dictionary<string, MonsterStats>();
	}

	public static readonly string EditFilename = "Project/Content/Configurations/monsters.txt";
	public static readonly string ConfigurationKey = "monsters";

	public MonsterStats GetMonsterStats( string name )
	{
		MonsterStats result = null;
		monsters.TryGetValue( name, out result );
		return result;
	}

	public string[] KnownMonsters
	{
		get
		{
			return monsters.Keys.ToArray();
		}
	}

	public void Load( JSONNode node )
	{
		// Expects a JSON object keyed by monster name, and anything else leaves the store empty;
		// only tiers, not whole monsters, pass through the version filter.
		JSONClass monsterClass = node as JSONClass;
		if(monsterClass != null)
		{
			IEnumerator e = monsterClass.GetEnumerator();
			while(e.MoveNext())
			{
				KeyValuePair<string, JSONNode> item = (KeyValuePair<string, JSONNode>)e.Current;

				MonsterStats stats = new MonsterStats();
				stats.LoadFromJSON( item.Value );
				monsters.Add( item.Key, stats );
			}
		}
	}
}
