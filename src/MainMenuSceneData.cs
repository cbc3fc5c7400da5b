/// <summary>
/// Scene data for the MainMenu scene that carries a splash-seen flag and sets
/// skipInitSceneOnFirstLoad in its constructor.
/// </summary>
public class MainMenuSceneData : BaseSceneData
{
	protected bool hasSeenSplash = false; 	

	public MainMenuSceneData(MainEngine engine) : base(engine)
	{
		skipInitSceneOnFirstLoad = true;
	}
	
	public static string LoadSceneName = "MainMenu";
	
	public bool HasSeenSplash
	{
		get{ return hasSeenSplash; }
		set{ hasSeenSplash = value; }
	}
	
	public MainMenuScene MainMenuScene
	{
		get{ return (MainMenuScene)scene; }
	}
	
	public override string SceneName
	{
		get{ return LoadSceneName; }
	}
}
