/*
 * Switches and counters for ad and video services, read from the services JSON object.
 */
using SimpleJSON;

public class Services
{
	public Services()
	{
	}

	public static readonly string EditFilename = "Project/Content/Configurations/services.txt";
	public static readonly string ConfigurationKey = "services";

	public bool ChartboostInterstitials { get; protected set; }
	public bool Everyplay { get; protected set; }

	public bool PlayHavenInterstitials { get; protected set; }
	public bool PlayHavenMoreGames { get; protected set; }

	public int ExpeditionsBeforeAds { get; protected set; }
	public float PlayHavenInterval { get; protected set; }
	/// <summary>
	/// Only this property has a public setter, so callers count shown ads here; Load resets it to
	/// 0.
	/// </summary>
	public int TotalAdsDisplayed { get; set; }

	public void Load( JSONNode node )
	{
		ChartboostInterstitials = node["ChartboostInterstitials"].AsBool;
		Everyplay = node["Everyplay"].AsBool;
		PlayHavenInterstitials = node["PlayHavenInterstitials"].AsBool;
		PlayHavenMoreGames = node["PlayHavenMoreGames"].AsBool;
		ExpeditionsBeforeAds = node["ExpeditionsBeforeAds"].AsInt;
		PlayHavenInterval = node["PlayHavenInterval"].AsFloat;
		TotalAdsDisplayed = 0;
	}
}
