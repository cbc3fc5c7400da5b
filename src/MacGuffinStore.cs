/*
 * Builds macguffin descriptions from JSON and indexes them twice, in load order and by tier.
 * Callers can then look one up by uid, list a tier, or draw a random one from a tier.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

public class MacGuffinDescription
{
	public int uid;
	public int tier;
	public string nameId;
	public string iconSpriteName;
	public string gameSpriteName;

	public MacGuffinDescription(JSONNode node)
	{
		uid = node["uid"].AsInt;
		tier = node["tier"].AsInt;
		iconSpriteName = node["icon_sprite"].Value;
		gameSpriteName = node["game_sprite"].Value;
		// The name key comes from the uid; for example, uid 12 gives MACGUFFIN_NAME_12.
		nameId = "MACGUFFIN_NAME_" + uid;
	}
}

[System.Serializable]
public class MacGuffinStore
{
	protected List<MacGuffinDescription> macGuffins;
	protected Dictionary<int, List<MacGuffinDescription>> macGuffinsByTier;

	public MacGuffinStore()
	{
		macGuffinsByTier = new Dictionary<int, List<MacGuffinDescription>>();
		macGuffins = new List<MacGuffinDescription>();
	}

	public static readonly string EditFilename = "Project/Content/Configurations/macguffins.txt";
	public static readonly string ConfigurationKey = "macguffins";

	public void Load( JSONNode node )
	{
		for(var i = 0; i < node.Count; ++i)
		{
			JSONNode jsonNode = node[i];
			if(GameConfiguration.IsVersionSupported( jsonNode ) == true)
			{
				MacGuffinDescription description = new MacGuffinDescription( jsonNode );
				// Each kept entry goes into both its tier list and the flat list, so the two views
				// hold the same entries; a tier key exists only once it has at least one entry.
				if(!macGuffinsByTier.ContainsKey( description.tier ))
				{
					macGuffinsByTier[description.tier] = new List<MacGuffinDescription>();
				}
				macGuffinsByTier[description.tier].Add( description );
				macGuffins.Add( description );
			}
		}
	}

	/// <summary>
	/// Returns a copy, so callers can change the list without affecting the store.
	/// </summary>
	public List<MacGuffinDescription> GetAllMacGuffins()
	{
		return new List<MacGuffinDescription>( macGuffins );
	}

	/// <summary>
	/// When uids repeat, the first loaded entry wins.
	/// </summary>
	public MacGuffinDescription GetMacGuffin( int uid )
	{
		return (from macGuffin in macGuffins
				where macGuffin.uid == uid
				select macGuffin).FirstOrDefault();
	}

	/// <summary>
	/// Unlike GetAllMacGuffins, this returns the store's own tier list when the tier exists, and a
	/// new empty list otherwise.
	/// </summary>
	public List<MacGuffinDescription> GetMacGuffinsInTier( int tier )
	{
		List<MacGuffinDescription> macGuffinsInTier;
		return macGuffinsByTier.TryGetValue( tier, out macGuffinsInTier ) ? macGuffinsInTier : new List<MacGuffinDescription>();
	}

	public MacGuffinDescription GetRandomMacGuffinFromTier( int tier )
	{
		if(!macGuffinsByTier.ContainsKey( tier ))
		{
			Debug.LogError( "No MacGuffins in specified tier: " + tier );
			return null;
		}

		// Integer Random.Range excludes the upper bound, giving an index from 0 to Count-1; the
		// list is never empty here because tiers exist only once filled.
		int mi = Random.Range( 0, macGuffinsByTier[tier].Count );
		return macGuffinsByTier[tier][mi];
	}
}
