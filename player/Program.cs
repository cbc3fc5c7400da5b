// The start: a console program that plays Unity's part for the game, and no more. It points the engine
// stand-in at the shipped data and a data folder, registers the "Engine" prefab and the scenes that the boot
// path loads by name, loads "MainMenu" as Unity would, and steps frames until the main menu is active.
using System;
using System.IO;
using UnityEngine;

public static class GamePlayer
{
	// Registers what the project's editor would hold: the "Engine" prefab with its inspector values, and the
	// boot path's scenes, each a root object with the scene's own component.
	public static void Setup(string dataFolder)
	{
		Application.persistentDataPath = dataFolder;
		Application.temporaryCachePath = Path.Combine(dataFolder, "cache");

		GameObject engine = Resources.NewPrefab("Engine");
		MainEngineComponent component = engine.AddComponent<MainEngineComponent>();
		component.targetFrameRate = 30;
		component.playerIOGameID = "local-game";
		component.playerIOConnectionID = "public";
		// The analytics session lives with the engine; nothing in src adds it, and store analytics need it awake.
		engine.AddComponent<GlobalFlurryManager>();
		Resources.RegisterPrefab("Engine", engine);

		Application.RegisterScene("MainMenu", () => new GameObject("MainMenu").AddComponent<MainMenuScene>());
		Application.RegisterScene("Loading", () => new GameObject("Loading").AddComponent<LoadingScene>());
	}

	// Loads the first scene and steps until the main menu is active or the frames run out.
	public static bool Boot(int maxFrames)
	{
		Application.LoadLevel("MainMenu");
		for (int frame = 0; frame < maxFrames && !Application.isQuitting; frame++)
		{
			PlayerLoop.Step();
			if (MainEngine.IsInitialized && MainEngine.MainMenuSceneData.IsActive)
				return true;
		}
		return false;
	}

	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 600;
		string dataFolder = args.Length > 1 ? args[1] : Application.persistentDataPath;
		Setup(dataFolder);
		bool active = Boot(maxFrames);
		Debug.Log(active ? "Main menu active after " + Time.frameCount + " frames" : "Main menu not active after " + maxFrames + " frames");
		Application.Quit();
		return active ? 0 : 1;
	}
}
