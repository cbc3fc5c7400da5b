/*
 * Boots the game to its main menu with the team setup and game preparation scenes registered, then
 * presses the menu's buttons through SimulateClick. Each test checks where a button leads: the
 * scene that becomes active, the analytics events logged, the sounds posted, the sign-in request,
 * or the wallet after a video reward.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Main menu (issue 18): the player's "MainMenu" scene with its controller, booted as the player does, and the
// scenes its buttons lead to built as the other tests build them.
public class MainMenuTests
{
	[Fact]
	public void PlayReachesTeamSetup()
	{
		SystemMainMenuController menu = Boot();

		// SimulateClick returns whether the click was taken.
		Assert.True(menu.playButton.SimulateClick());
		TestGame.StepUntil(() => MainEngine.TeamSetupSceneData.IsActive);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.MenuPlay);
		// Boot cleared the posted events, so exactly one forward sound is counted.
		Assert.Equal(1, SceneFlowTests.Posted("Play_Forward"));
	}

	[Fact]
	public void PlayWithAnExpeditionUnderWayContinuesAtGamePreparation()
	{
		SystemMainMenuController menu = Boot();
		// With an expedition under way the same button continues instead, and team setup is never
		// loaded.
		MainEngine.PlayerProgress.StartNewExpedition("main");

		menu.playButton.SimulateClick();
		TestGame.StepUntil(() => MainEngine.GamePreparationSceneData.IsActive);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.MenuContinue);
		Assert.Equal(LoadingState.Unloaded, MainEngine.TeamSetupSceneData.LoadingState);
	}

	[Fact]
	public void AchievementsAskTheSocialPlatform()
	{
		SystemMainMenuController menu = Boot();
		// Counts the earlier sign-in requests first, since booting may already have logged some.
		int asked = Debug.Messages.Count(m => m.Contains("[Social] Authenticate"));

		menu.achievementsButton.SimulateClick();
		// The player is not signed in, so the platform asks for a sign-in instead of showing its screen.
		Assert.Equal(asked + 1, Debug.Messages.Count(m => m.Contains("[Social] Authenticate")));
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.MenuGameCenter);
	}

	[Fact]
	public void MoreGamesAreAskedForOnlyWhenTheConfigurationTurnsThemOn()
	{
		SystemMainMenuController menu = Boot();
		// The click is refused until the configuration turns more games on and a frame has passed.
		Assert.False(menu.moreGamesButton.SimulateClick());

		MainEngine.Services.Load(JSON.Parse("{\"PlayHavenMoreGames\": true}"));
		PlayerLoop.Step();
		Assert.True(menu.moreGamesButton.SimulateClick());
		Assert.Equal("more_games", PlayHavenManager.instance.Requests.Last());
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.MenuMoreGames);
	}

	[Fact]
	public void AVideoRewardWithNoContentGivesNothingAndAFinishedOneCreditsItsPrize()
	{
		SystemMainMenuController menu = Boot();
		ModalData box = menu.rewardMessageBox.GetComponent<ModalData>();
		// A wallet snapshot taken before any reward and compared whole afterwards.
		int[] before = Wallet();

		menu.videoRewardButton.SimulateClick();
		PlayerLoop.Step(2);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.MenuVideoRewardNoContent);
		Assert.False(box.IsOpen);
		Assert.Equal(before, Wallet());

		// Makes the next rewarded video available, so the second click completes one.
		ChartboostAndroid.NextRewardedVideoForTest = true;
		menu.videoRewardButton.SimulateClick();
		PlayerLoop.Step(2);
		Assert.True(box.IsOpen);
		PrizeDescription prize = menu.rewardMessageBox.GetComponent<RandomPrizeGeneratorData>().currentPrize;
		Assert.True(prize.quantity > 0);
		Assert.Equal(prize.quantity.ToString(), menu.rewardMessageBox.rewardAmount.text);
		int[] expected = (int[])before.Clone();
		// The prize's type indexes the wallet array, so only that entry grows, by the prize
		// quantity.
		expected[(int)prize.type] += prize.quantity;

		menu.rewardMessageBox.rewardOKButton.SimulateClick();
		Assert.False(box.IsOpen);
		// The credit is checked after OK has closed the box.
		Assert.Equal(expected, Wallet());
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.MenuVideoRewardCompleted);
	}

	// ---- builders ----

	// Boots with the scenes the buttons lead to; returns the main menu's controller.
	static SystemMainMenuController Boot()
	{
		// Registers builders for the two scenes the buttons lead to, and clears the posted events
		// so sound counts start at zero.
		SceneFlowTests.BootWithScenes();
		Application.RegisterScene(TeamSetupSceneData.LoadSceneName, TeamSetupTests.BuildScene);
		Application.RegisterScene(GamePreparationSceneData.LoadSceneName, GamePreparationTests.BuildScene);
		AkSoundEngine.PostedEvents.Clear();
		return MainMenuScene.Instance.GetComponent<SystemMainMenuController>();
	}

	// What each prize type adds to, indexed by PrizeType.
	static int[] Wallet()
	{
		// Five entries, one per prize type; the protection potion maps to the inventory's
		// invulnerability count.
		int[] wallet = new int[5];
		InventoryState inventory = MainEngine.PlayerProgress.InventoryState;
		wallet[(int)PrizeType.SoftCurrency] = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);
		wallet[(int)PrizeType.HardCurrency] = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);
		wallet[(int)PrizeType.Bomb] = inventory.bombCount;
		wallet[(int)PrizeType.HealingPotion] = inventory.healingPotionCount;
		wallet[(int)PrizeType.ProtectionPotion] = inventory.invulnerabilityPotionCount;
		return wallet;
	}
}
