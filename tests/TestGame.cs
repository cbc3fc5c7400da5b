using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the player does, on an empty data folder, so that each test starts from a fresh install.
public static class TestGame
{
	public static string DataFolder { get; private set; }

	public static void Boot()
	{
		Start();
		Assert.True(GamePlayer.Boot(600), "the main menu did not become active");
	}

	// Everything Boot does but loading the first scene.
	public static void Start()
	{
		PlayerLoop.Reset();
		PlayerLoop.RethrowExceptions = true;
		UnityEngine.Random.seed = 1;
		ClearStatic(typeof(MainEngine), "mainEngine");
		ClearStatic(typeof(MainEngine), "checkForOnlineUpdates");
		ClearStatic(typeof(LocalizationManager), "localizationManager");
		ClearStatic(typeof(ChartboostHelper), "initialized");
		ClearStatic(typeof(ChartboostHelper), "isShowingAd");
		ClearStatic(typeof(AchievementHelper), "didRetroactiveGearUnlockCheck");
		((System.Collections.IDictionary)typeof(AchievementHelper).GetField("progress", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		AkSoundEngine.Reset();
		GoogleIAB.Reset();
		FlurryAndroid.Reset();
		Social.Reset();
		PlayerIOClient.PlayerIO.GameFSFolder = null;
		Application.systemLanguage = SystemLanguage.English;
		DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		GamePlayer.Setup(DataFolder);
	}

	// Steps frames until the condition holds, failing after the given count.
	public static void StepUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
			PlayerLoop.Step();
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	static void ClearStatic(Type type, string field)
	{
		FieldInfo info = type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		info.SetValue(null, info.FieldType.IsValueType ? Activator.CreateInstance(info.FieldType) : null);
	}
}
