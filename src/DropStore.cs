/*
 * Keeps a list of treasure category descriptions built from a JSON array, and looks one up either
 * by category and group ID or by its position in the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class DropStore
{
	public static readonly string EditFilename = "Project/Content/Configurations/drops.txt";
	public static readonly string ConfigurationKey = "drops";
	
	protected List<TreasureCategoryDescription> categoryDescriptions;
	public List<TreasureCategoryDescription> CategoryDescriptions { get { return categoryDescriptions; } }
	
	public DropStore()
	{
		categoryDescriptions = new List<TreasureCategoryDescription>();
	}
	
	public TreasureCategoryDescription GetDescription(TreasuresCategory category, int groupId)
	{
		// Returns the first description whose category and group ID both match, or null when none
		// does.
		return categoryDescriptions.FirstOrDefault(desc => (desc.category == category && desc.groupID == groupId) );
	}
	
	public TreasureCategoryDescription GetDescription(int index)
	{
		// An index past the end of the list gives null instead of an exception.
		if(index < categoryDescriptions.Count)
		{
			return categoryDescriptions[index];
		}
		return null;
	}
	
	public void Load(JSONNode node)
	{
		// Entries are appended in array order, so list positions follow the file. The list is not
		// cleared here, so a second Load adds to the first.
		for(int i = 0; i < node.Count; i++)
		{
			JSONNode loadingNode = node[i];
			TreasureCategoryDescription description = new TreasureCategoryDescription();
			description.LoadFromJSON(loadingNode);
			categoryDescriptions.Add(description);
		}
	}
}
