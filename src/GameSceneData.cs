/*
 * Scene data for gameplay levels, whose scene name comes from the player's expedition progress
 * just before loading. When the game starts directly in a level scene, the data instead maps that
 * scene back to a level pack and index and adjusts the stored progress to match.
 */
using UnityEngine;

public class GameSceneData : BaseSceneData
{
	public static string LoadSceneName = "Caves-easy-1";
	
	public GameSceneData(MainEngine engine) : base(engine) { }
	
	public GameScene GameScene { get { return (GameScene)scene; } }
	public override string SceneName { get { return LoadSceneName; } }
	
	protected override void OnWillLoadScene()
	{
		int levelIndex = MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex;
		string levelPackName = MainEngine.PlayerProgress.ExpeditionState.currentLevelPack;
		// Overwrites the shared static name, so SceneName returns this level's scene from now on.
		LoadSceneName = MainEngine.Levels.GetLevelConfiguration(levelPackName, levelIndex).SceneName;
	}
	
	protected override void OnWillLoadAsFirstScene()
	{
		Debug.Log("Loaded directly from the game scene");
		int levelIndex;
		LevelPack pack;
		if (!MainEngine.Levels.FindLevelBySceneName(Application.loadedLevelName, out pack, out levelIndex))
		{
			Debug.LogWarning("Scene " + Application.loadedLevelName + " not found in levels.txt. Using first level configuration");
			
			levelIndex = 0;
			pack = MainEngine.Levels.GetLevelPack("main");
		}
		
		MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex = levelIndex;
		MainEngine.PlayerProgress.ExpeditionState.currentLevelPack = pack.Name;
		
		// Ensure health is positive
		for (int index = 0 ; index < 3 ; ++index)
		{
			// Raises the health of the first three characters to at least 1, e.g. -4 or 0 become
			// 1.
			MainEngine.PlayerProgress.CharacterSaveStates[index].currentHealth = Mathf.Max(1, MainEngine.PlayerProgress.CharacterSaveStates[index].currentHealth);
		}
	}
}
