/// <summary>
/// Load state of a scene tracked by BaseSceneData.
/// </summary>
public enum LoadingState
{
	Unloaded,
	Loading,
	Loaded
}
