// The start: a console program that plays Unity's part for the game, and no more. It points the engine
// stand-in at the shipped data and a data folder, registers the "Engine" prefab and the scenes that the boot
// path loads by name, loads "MainMenu" as Unity would, and steps frames until the main menu is active.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class GamePlayer
{
	// Registers what the project's editor would hold: the "Engine" prefab with its inspector values, and the
	// boot path's scenes, each a root object with the scene's own component and widgets.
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

		Application.RegisterScene("MainMenu", BuildMainMenu);
		Application.RegisterScene("Loading", BuildLoading);
	}

	// The main menu: its controller with the four buttons and the video reward's box (a modal with the prize
	// generator, whose sprite collection holds the prize sprites).
	static void BuildMainMenu()
	{
		GameObject root = new GameObject("MainMenu");
		root.AddComponent<MainMenuScene>();
		SystemMainMenuController menu = root.AddComponent<SystemMainMenuController>();
		menu.playButton = Child(root, "Play").AddComponent<tk2dUIItem>();
		menu.achievementsButton = Child(root, "Achievements").AddComponent<tk2dUIItem>();
		menu.moreGamesButton = Child(root, "MoreGames").AddComponent<tk2dUIItem>();
		menu.videoRewardButton = Child(root, "VideoReward").AddComponent<tk2dUIItem>();

		GameObject box = Child(root, "RewardMessageBox");
		box.AddComponent<ModalData>();
		RandomPrizeGeneratorData prize = box.AddComponent<RandomPrizeGeneratorData>();
		prize.prizeSettings = new TreasureCategoryDescription { minimumSoftCurrencyDrop = 10, maximumSoftCurrencyDrop = 50, hardCurrencyDropRate = 0.1f, consumableDropRate = 0.2f };
		menu.rewardMessageBox = box.AddComponent<SystemRewardMessageBox>();
		menu.rewardMessageBox.rewardSprite = Child(box, "Prize").AddComponent<tk2dSprite>();
		menu.rewardMessageBox.rewardSprite.Collection = tk2dSpriteCollectionData.Create("Prizes", SystemRewardMessageBox.softCurrencySprite,
			SystemRewardMessageBox.hardCurrencySprite, SystemRewardMessageBox.bombSprite, SystemRewardMessageBox.healingPotionSprite, SystemRewardMessageBox.protectionPotionSprite);
		menu.rewardMessageBox.rewardAmount = Child(box, "Amount").AddComponent<tk2dTextMesh>();
		menu.rewardMessageBox.rewardOKButton = Child(box, "OK").AddComponent<tk2dUIItem>();
	}

	// The loading screen: 1.2 s minimum (its editor default), the level track with its icons and labels, profiles.
	static void BuildLoading()
	{
		GameObject root = new GameObject("Loading");
		LoadingScene loading = root.AddComponent<LoadingScene>();
		typeof(LoadingScene).GetField("minimumLoadingDelay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loading, 1.2f);
		GameObject progress = loading.progressRoot = Child(root, "Progress");
		loading.currentLevelIcon = Child(progress, "CurrentIcon");
		loading.bestLevelIcon = Child(progress, "BestIcon");
		loading.bestSection = Child(progress, "Best");
		loading.secondTrack = Child(progress, "SecondTrack");
		loading.currentLevelName = Child(progress, "CurrentName").AddComponent<tk2dTextMesh>();
		loading.bestLevelName = Child(progress, "BestName").AddComponent<tk2dTextMesh>();
		loading.iconStartingPos = new Vector2(10f, 20f);
		loading.iconDeltaX = 30f;
		loading.iconDeltaY = -40f;
		loading.gameCenterProfile = Child(progress, "GameCenter");
		loading.googlePlayProfile = Child(progress, "GooglePlay");
		loading.googlePlayProfile.AddComponent<GooglePlayProfileData>();
		loading.friendIndicators = new[] { Child(progress, "Friend") };
		loading.googlePlayFriendIndicators = new[] { Child(progress, "GooglePlayFriend") };
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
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
