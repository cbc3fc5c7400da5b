/*
 * Settings for one level, read from a JSON node, plus a copy method that LevelPack uses to give
 * replayed levels different difficulty and rewards.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

[System.Serializable]
public class LevelConfiguration
{
	protected string sceneName;
	protected string levelNameId;
	protected string levelName;
	protected int monsterLevel;
	protected int totalGoldDrop;
	protected List<int> macGuffinCount;
	protected int maximumGemDrop;
	protected int maximumItemDrop;

	public LevelConfiguration()
	{
		sceneName = "invalid";
		monsterLevel = 0;
		macGuffinCount = new List<int>();
	}

	public string SceneName
	{
		get { return sceneName; }
	}

	public int MonsterLevel
	{
		get { return monsterLevel; }
	}

	public int TotalGoldDrop
	{
		get { return totalGoldDrop; }
	}

	public int MaxGemDrop
	{
		get { return maximumGemDrop; }
	}

	public int MaxItemDrop
	{
		get { return maximumItemDrop; }
	}

	public string LevelName
	{
		get { return levelName; }
	}

	public List<int> MacGuffins
	{
		get { return macGuffinCount; }
	}

	/// <summary>
	/// Monster level, gold, gem and item caps are clamped to at least 0, so negative values load as
	/// 0. The display name is the localized text for name_id, upper-cased once here. The macguffin
	/// list is cleared before refilling, so a reload replaces it rather than appending.
	/// </summary>
	public void LoadFromJSON( JSONNode loadingNode )
	{
		sceneName = (string)loadingNode["scene"];
		monsterLevel = Mathf.Max( 0, loadingNode["monster_level"].AsInt );
		totalGoldDrop = Mathf.Max( 0, loadingNode["gold"].AsInt );
		maximumGemDrop = Mathf.Max( 0, loadingNode["gems"].AsInt );
		maximumItemDrop = Mathf.Max( 0, loadingNode["items"].AsInt );

		levelNameId = (string)loadingNode["name_id"];
		levelName = LocalizationManager.String( levelNameId ).ToUpper();

		JSONArray mGArray = loadingNode["macguffins"].AsArray;
		macGuffinCount.Clear();
		foreach (JSONNode item in mGArray.Childs)
		{
			macGuffinCount.Add( item.AsInt );
		}
	}

	/// <summary>
	/// Keeps the scene, names and gem and item caps, and swaps in the given monster level, gold and
	/// macguffins; the list is copied so later changes to the caller's list don't reach the copy.
	/// </summary>
	public LevelConfiguration CopyWithSettings( int otherMonsterLevel, int otherGoldDrop, List<int> otherMacGuffins )
	{
		return new LevelConfiguration()
		{
			sceneName = sceneName,
			levelNameId = levelNameId,
			levelName = levelName,
			maximumGemDrop = maximumGemDrop,
			maximumItemDrop = maximumItemDrop,
			monsterLevel = otherMonsterLevel,
			totalGoldDrop = otherGoldDrop,
			macGuffinCount = new List<int>(otherMacGuffins)
		};
	}
}
