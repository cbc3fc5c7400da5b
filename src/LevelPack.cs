/*
 * A named, ordered list of levels loaded from JSON, with loop settings that replace difficulty and
 * rewards when the requested index runs past the last level.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class LevelPack
{
	protected string name;
	protected List<LevelConfiguration> levels;
	protected int loopMonsterLevel;
	protected int loopTotalGoldDrop;
	protected List<int> loopMacGuffinCount;

	public LevelPack()
	{
		name = "unamed";
		levels = new List<LevelConfiguration>();
		loopMonsterLevel = 5;
		loopTotalGoldDrop = 100;
		loopMacGuffinCount = new List<int>();
	}

	public string Name
	{
		get { return name; }
	}

	public int LevelCount
	{
		get { return levels.Count; }
	}

	/// <summary>
	/// Example: with 3 levels, index 4 gives level 1 copied with the loop monster level, gold and
	/// macguffins, while index 1 returns the stored instance itself. An empty pack gives null, and
	/// the index must not be negative.
	/// </summary>
	public LevelConfiguration GetLevelConfiguration( int index )
	{
		if(LevelCount == 0)
		{
			return null;
		}

		if(index >= LevelCount)
		{
			index %= LevelCount;
			return levels[index].CopyWithSettings( loopMonsterLevel, loopTotalGoldDrop, loopMacGuffinCount );
		}
		return levels[index];
	}

	/// <summary>
	/// Levels rejected by IsVersionSupported are skipped, so indexes count only kept levels; levels
	/// are appended without clearing the list first.
	/// </summary>
	public void LoadFromJSON( JSONNode loadingNode )
	{
		name = (string)loadingNode["name"];

		loopMonsterLevel = Mathf.Max( 0, loadingNode["loop_monster_level"].AsInt );
		loopTotalGoldDrop = Mathf.Max( 0, loadingNode["loop_gold"].AsInt );

		JSONArray mGArray = loadingNode["loop_macguffins"].AsArray;
		loopMacGuffinCount.Clear();
		foreach (JSONNode item in mGArray.Childs)
		{
			loopMacGuffinCount.Add( item.AsInt );
		}

		var levelsNode = loadingNode["levels"];
		for(var i = 0; i < levelsNode.Count; ++i)
		{
			JSONNode levelNode = levelsNode[i];
			if(GameConfiguration.IsVersionSupported( levelNode ))
			{
				LevelConfiguration config = new LevelConfiguration();
				config.LoadFromJSON( levelNode );
				levels.Add( config );
			}
		}
	}

	public int FindLevelIndexBySceneName(string sceneName)
	{
		for(int i = 0; i < levels.Count; ++i)
		{
			if(levels[i].SceneName == sceneName)
			{
				return i;
			}
		}
		return -1;
	}
}
