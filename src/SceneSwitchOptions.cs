/// <summary>
/// Options of MainEngine.SwitchToScene, combined with | and tested with SceneSwitchOptionsExt.HasFlag.
/// </summary>
[System.Flags]
public enum SceneSwitchOptions
{
	None					= 0,
	UnloadOtherScenes		= 1 << 0,
	UnloadLastScene			= 1 << 1,
	RequiresLoadingScreen	= 1 << 2,
	DisplayAds				= 1 << 3,
	ShowProgress			= 1 << 4,
	ShowRating				= 1 << 5
}
