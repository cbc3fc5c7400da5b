using UnityEngine;

/// <summary>
/// Controller of the main menu: play (or continue the expedition under way), achievements, more
/// games where the configuration turns them on, and the video reward.
/// </summary>
public class SystemMainMenuController : BaseSystem {
	public tk2dUIItem playButton;
	public tk2dUIItem achievementsButton;
	public tk2dUIItem moreGamesButton;
	public tk2dUIItem videoRewardButton;
	public SystemRewardMessageBox rewardMessageBox;
	
	protected const string videoLocation = "Default";
	protected bool videoCompleted;
	
	protected override void RegisterDataEvents() {
		playButton.OnClick += OnPlayButtonClicked;
		achievementsButton.OnClick += OnAchievementsButtonClicked;
		moreGamesButton.OnClick += OnMoreGamesButtonClicked;
		videoRewardButton.OnClick += OnVideoRewardButtonClicked;
		ChartboostAndroidManager.didFailToLoadRewardedVideoEvent += OnVideoFailedToLoad;
		ChartboostAndroidManager.didCompleteRewardedVideoEvent += OnVideoCompleted;
		ChartboostAndroidManager.didDismissRewardedVideoEvent += OnVideoDismissed;
	}
	
	protected override void UnregisterDataEvents() {
		playButton.OnClick -= OnPlayButtonClicked;
		achievementsButton.OnClick -= OnAchievementsButtonClicked;
		moreGamesButton.OnClick -= OnMoreGamesButtonClicked;
		videoRewardButton.OnClick -= OnVideoRewardButtonClicked;
		ChartboostAndroidManager.didFailToLoadRewardedVideoEvent -= OnVideoFailedToLoad;
		ChartboostAndroidManager.didCompleteRewardedVideoEvent -= OnVideoCompleted;
		ChartboostAndroidManager.didDismissRewardedVideoEvent -= OnVideoDismissed;
	}
	
	private void Update() {
		// The services switch is known once the engine has loaded the configuration.
		moreGamesButton.gameObject.SetActive(MainEngine.IsInitialized && MainEngine.Services.PlayHavenMoreGames);
	}
	
	private void OnPlayButtonClicked() {
		MainEngine.PlaySoundForward();
		// An expedition under way goes on at game preparation; otherwise a new one is set up.
		if (MainEngine.PlayerProgress.ExpeditionState.HasStartedExpedition) {
			GlobalFlurryManager.logEvent(AnalyticsEvents.MenuContinue);
			MainEngine.SwitchToScene(MainEngine.GamePreparationSceneData);
		}
		else {
			GlobalFlurryManager.logEvent(AnalyticsEvents.MenuPlay);
			MainEngine.SwitchToScene(MainEngine.TeamSetupSceneData);
		}
	}
	
	private void OnAchievementsButtonClicked() {
		GlobalFlurryManager.logEvent(AnalyticsEvents.MenuGameCenter);
		MainEngine.ShowAchievementUI();
	}
	
	private void OnMoreGamesButtonClicked() {
		MainEngine.PlaySoundForward();
		GlobalFlurryManager.logEvent(AnalyticsEvents.MenuMoreGames);
		PlayHavenManager.instance.ContentRequest("more_games");
	}
	
	private void OnVideoRewardButtonClicked() {
		MainEngine.PlaySoundForward();
		GlobalFlurryManager.logEvent(AnalyticsEvents.MenuVideoRewardStart);
		videoCompleted = false;
		ChartboostHelper.Init();
		ChartboostAndroid.showRewardedVideo(videoLocation);
	}
	
	private void OnVideoFailedToLoad(string location) {
		GlobalFlurryManager.logEvent(AnalyticsEvents.MenuVideoRewardNoContent);
	}
	
	// A finished video earns a new prize, shown in the reward box; its OK button applies it.
	private void OnVideoCompleted(string location, int reward) {
		videoCompleted = true;
		rewardMessageBox.GetComponent<RandomPrizeGeneratorData>().GeneratePrize();
		rewardMessageBox.UpdateInterface();
		rewardMessageBox.GetComponent<ModalData>().OpenModal(string.Empty);
	}
	
	private void OnVideoDismissed(string location) {
		if (!videoCompleted) {
			GlobalFlurryManager.logEvent(AnalyticsEvents.MenuVideoRewardCancelled);
		}
	}
}
