/*
 * Holds prices for premium actions and the amount each store product grants, read from the prices
 * JSON object. Product ids map to counts in two dictionaries, coins and gems. The popular and
 * best-value product lists and a macguffin integer array come from JSON arrays.
 */
using System.Collections.Generic;
using SimpleJSON;
public class Prices
{
	public Prices()
	{
	}

	public static readonly string EditFilename = "Project/Content/Configurations/prices.txt";
	public static readonly string ConfigurationKey = "prices";

	public int Premium_Heal { get; protected set; }
	public int Premium_Revive { get; protected set; }

	public int Premium_RefillHealingPotions { get; protected set; }
	public int Premium_RefillBombs { get; protected set; }
	public int Premium_RefillInvulnerabilityPotions { get; protected set; }
	public int Premium_RestartLevel { get; protected set; }

	public Dictionary<string, int> CoinValues { get; protected set; }
	public Dictionary<string, int> GemValues { get; protected set; }

	public List<string> MostPopularList { get; protected set; }
	public List<string> BestValueList { get; protected set; }

	public int StartingGems { get; protected set; }

	public int[] MacGuffins { get; protected set; }

	public void Load( JSONNode node )
	{
		// AsInt yields 0 for a value that doesn't parse as an integer.
		Premium_Heal = node["Premium_Heal"].AsInt;
		Premium_Revive = node["Premium_Revive"].AsInt;
		Premium_RefillHealingPotions = node["Premium_RefillHealingPotions"].AsInt;
		Premium_RefillBombs = node["Premium_RefillBombs"].AsInt;
		Premium_RefillInvulnerabilityPotions = node["Premium_RefillInvulnerabilityPotions"].AsInt;
		Premium_RestartLevel = node["Premium_RestartLevel"].AsInt;

		CoinValues = new Dictionary<string, int>();
		CoinValues["com.syvilia.macguffinquest.coins1"] = node["coins1"].AsInt;
		CoinValues["com.syvilia.macguffinquest.coins2"] = node["coins2"].AsInt;
		CoinValues["com.syvilia.macguffinquest.coins3"] = node["coins3"].AsInt;
		CoinValues["com.syvilia.macguffinquest.coins4"] = node["coins4"].AsInt;
		CoinValues["com.syvilia.macguffinquest.coins5"] = node["coins5"].AsInt;
		CoinValues["com.syvilia.macguffinquest.coins6"] = node["coins6"].AsInt;
		// The knight, archer and wizard products all take the single starter value.
		CoinValues["com.syvilia.macguffinquest.knight"] = node["starter"].AsInt;
		CoinValues["com.syvilia.macguffinquest.archer"] = node["starter"].AsInt;
		CoinValues["com.syvilia.macguffinquest.wizard"] = node["starter"].AsInt;
		// Combo products appear in both dictionaries, granting coins and gems from separate keys.
		CoinValues["com.syvilia.macguffinquest.combo1"] = node["combo1coins"].AsInt;
		CoinValues["com.syvilia.macguffinquest.combo2"] = node["combo2coins"].AsInt;

		GemValues = new Dictionary<string, int>();
		GemValues["com.syvilia.macguffinquest.gems1"] = node["gems1"].AsInt;
		GemValues["com.syvilia.macguffinquest.gems2"] = node["gems2"].AsInt;
		GemValues["com.syvilia.macguffinquest.gems3"] = node["gems3"].AsInt;
		GemValues["com.syvilia.macguffinquest.gems4"] = node["gems4"].AsInt;
		GemValues["com.syvilia.macguffinquest.gems5"] = node["gems5"].AsInt;
		GemValues["com.syvilia.macguffinquest.gems6"] = node["gems6"].AsInt;
		GemValues["com.syvilia.macguffinquest.combo1"] = node["combo1gems"].AsInt;
		GemValues["com.syvilia.macguffinquest.combo2"] = node["combo2gems"].AsInt;

		// Both lists keep JSON order and hold product ids as strings.
		MostPopularList = new List<string>();
		BestValueList = new List<string>();
		JSONArray popularArray = node["popular"].AsArray;
		MostPopularList.Clear();
		foreach(JSONNode popularNode in popularArray.Childs)
		{
			MostPopularList.Add( popularNode.Value );
		}
		JSONArray bestArray = node["best"].AsArray;
		BestValueList.Clear();
		foreach(JSONNode bestNode in bestArray.Childs)
		{
			BestValueList.Add( bestNode.Value );
		}

		JSONArray mgArray = node["macguffins"].AsArray;
		// The array is sized from the JSON count and filled in order; for example, [3, 5] gives
		// MacGuffins[0] = 3 and MacGuffins[1] = 5.
		MacGuffins = new int[mgArray.Count];
		int traverser = 0;
		foreach(JSONNode mgNode in mgArray.Childs)
		{
			MacGuffins[traverser] = mgNode.AsInt;
			traverser++;
		}
	}
}
