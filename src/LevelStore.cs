/*
 * Keeps level packs by name, built from the configuration's levels array, and finds a level either
 * by pack name and index or by scene name.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

[System.Serializable]
public class LevelStore
{
	protected Dictionary<string, LevelPack> levelPacks;

	public LevelStore()
	{
		levelPacks = new Dictionary<string, LevelPack>();
	}

	public static readonly string EditFilename = "Project/Content/Configurations/levels.txt";
	public static readonly string ConfigurationKey = "levels";

	public LevelPack GetLevelPack( string name )
	{
		LevelPack result = null;
		levelPacks.TryGetValue( name, out result );
		return result;
	}

	public LevelConfiguration GetLevelConfiguration( string packName, int index )
	{
		LevelPack pack = GetLevelPack( packName );
		if(pack == null)
		{
			return null;
		}
		return pack.GetLevelConfiguration( index );
	}

	/// <summary>
	/// Returns the first pack that holds the scene, so dictionary order decides which pack wins
	/// when several share a scene name; sets null and -1 when nothing matches.
	/// </summary>
	public bool FindLevelBySceneName(string sceneName, out LevelPack levelPack, out int levelIndex)
	{
		foreach(KeyValuePair<string, LevelPack> pair in levelPacks)
		{
			int index = pair.Value.FindLevelIndexBySceneName( sceneName );
			if(index != -1)
			{
				levelPack = pair.Value;
				levelIndex = index;
				return true;
			}
		}
		levelPack = null;
		levelIndex = -1;
		return false;
	}

	public void Load( JSONNode node )
	{
		for(var i = 0; i < node.Count; ++i)
		{
			JSONNode jsonNode = node[i];
			if(GameConfiguration.IsVersionSupported( jsonNode ))
			{
				LevelPack levelPack = new LevelPack();
				levelPack.LoadFromJSON( jsonNode );
				// Dictionary.Add throws on a duplicate pack name, and LoadConfiguration's catch
				// turns that into a failed load.
				levelPacks.Add( levelPack.Name, levelPack );
			}
		}
	}
}
