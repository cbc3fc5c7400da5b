/*
 * Runs the in-level HUD and the end-of-level summaries for the game scene. Awake caches the
 * level's state, stats and info objects. InitializeInterface wires the HUD buttons and selection
 * panels, and the base system's register calls subscribe to level-state, coin and key events.
 * Level-state changes drive most of the work: a failed level offers a paid restart or ends the
 * expedition, a completed level applies rewards to player progress and animates the win summary,
 * and an ended expedition animates the lose summary. Timed steps go on two real-time sequences,
 * which Update advances every frame along with the escape countdown, selection panels, message box
 * and notification box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SystemGameSceneController : BaseSystem
{
	// Caches
	protected float lastFrameTime;
	/// <summary>
	/// Looked up once in Awake and reused. The state and stats objects are also the event sources
	/// subscribed in RegisterDataEvents.
	/// </summary>
	protected LevelStateData levelState;
	protected LevelStatsData levelStats;
	protected LevelInfoData levelInfo;
	protected GlobalInputManager inputManager;
	protected tk2dUIManager uiManager;
	/// <summary>
	/// Queue for delays and scene switches: the restart reload, the restart offer and the tutorial
	/// exit. It runs on real time and is advanced from Update, separately from animationSequence.
	/// </summary>
	protected Sequence sequence;
	
	// HUD
	[SerializeField]
	protected tk2dSpriteCollectionData HUDSpriteCollection;
	[SerializeField]
	protected tk2dUIItem pauseButton;

	// HUD: Loot
	[SerializeField]
	protected tk2dTextMesh coinCounter;

	// HUD: Keys
	[SerializeField]
	protected tk2dSprite[] keyIcons;
	/// <summary>
	/// OnKeyCountChanged indexes this in step with keyIcons, so it needs at least as many entries
	/// as there are key icons.
	/// </summary>
	[SerializeField]
	protected SystemBounce[] keyBounces;
	[SerializeField]
	protected tk2dTextMesh keyCounter;

	// HUD: Escape
	[SerializeField]
	protected tk2dTextMesh escapeText;
	[SerializeField]
	protected tk2dTextMesh escapeCountdown;

	// HUD: Hero Selection panel
	[SerializeField]
	protected HeroSelectionControls heroSelectionControls;
	[SerializeField]
	protected HealthDisplaySettings healthDisplaySettings;

	// HUD: Item Selection panel
	[SerializeField]
	protected ItemSelectionControls itemSelectionControls;
	[SerializeField]
	protected HealthDisplaySettings itemCountDisplaySettings;


	// HUD: Bomb
	[SerializeField]
	protected BombActiveData bombPrefab;

	// HUD: Message Panel
	[SerializeField]
	protected MessageBoxControls messageBox;
	/// <summary>
	/// Created in Awake. Update reads its displayed message each frame to show the message box, and
	/// CloseMessagePanel clears it.
	/// </summary>
	protected GameMessageLog messageLog;

	// HUD: Notification Panel
	[SerializeField]
	protected NotificationControls notificationBox;
	/// <summary>
	/// Created in Awake. While it has a notification to show, Update keeps the notification box
	/// active and advances the log.
	/// </summary>
	protected NotificationLog notificationLog;

	// Modals
	[SerializeField]
	protected WinModalControls winModal;
	[SerializeField]
	protected LoseModalControls loseModal;
	[SerializeField]
	protected ModalData cheatsModal;
	[SerializeField]
	protected RestartModalControls restartModal;
	[SerializeField]
	protected ExitModalControls exitModal;
	[SerializeField]
	protected tk2dUIItem cheatsButton;
	
	// Summary screen animation state
	bool isAnimatingSummary = false;
	/// <summary>
	/// Queue for the win and lose summary animations, kept apart from sequence and also advanced on
	/// real time in Update. The isAnimatingSummary flag above is set when a summary starts and
	/// cleared by the last queued step.
	/// </summary>
	Sequence animationSequence;
	/// <summary>
	/// OnNextLevelButtonClicked reads this to pick the scene after a tutorial. Awake resets it to
	/// false.
	/// </summary>
	bool wasFirstTimeTutorial = false;

	/// <summary>
	/// Read-only access to serialized panels and to logs that only exist after Awake has run.
	/// </summary>
	public HeroSelectionControls HeroSelectionControls
	{
		get { return heroSelectionControls; }
	}

	public ItemSelectionControls ItemSelectionControls
	{
		get { return itemSelectionControls; }
	}

	public GameMessageLog MessageLog
	{
		get { return messageLog; }
	}

	public NotificationLog NotificationLog
	{
		get { return notificationLog; }
	}
	
	protected override void Awake()
	{
		// Always call the base function
		base.Awake();

		// Each instance starts with fresh logs, a fresh summary sequence and both summary flags
		// cleared.
		this.messageLog = new GameMessageLog();
		this.notificationLog = new NotificationLog();
		isAnimatingSummary = false;
		animationSequence = new Sequence(SequenceTimeSource.RealTime);
		wasFirstTimeTutorial = false;

		// Cache commonly-accessed data
		this.levelState = GameScene.Instance.FindLevelStateData();
		// These lookups through GameScene.Instance assume that scene object already exists when
		// this component wakes.
		this.levelStats = GameScene.Instance.FindLevelStatsData();
		this.levelInfo = GameScene.Instance.FindLevelInfoData();
		this.inputManager = GameScene.Instance.InputManager;
		
		// Setup the sequence
		this.sequence = new Sequence(SequenceTimeSource.RealTime);
	}

	protected override void Start()
	{
		// Always call the base function
		base.Start();

		// InitializeInterface passes this cached manager to both selection panels, so it has to
		// run after Start. Before that the panels would get an unset manager.
		this.uiManager = tk2dUIManager.Instance;
	}

	/// <summary>
	/// One-time HUD setup. Handlers are attached with +=, so a second call would attach every
	/// button handler twice.
	/// </summary>
	public void InitializeInterface()
	{
		// Initialize HUD
		OnCoinCountChanged(this.levelStats);
		// The coin and key handlers are called directly so the HUD matches the current stats
		// before any change event arrives.
		OnKeyCountChanged(this.levelStats);
		SetEscapeCountdownVisiblity(ShouldDisplayEscapeCountdown());
		UpdateEscapeCountdown();

		// Initialize selection control
		this.healthDisplaySettings.CacheSpriteId();
		// Sprite ids are cached before InitHeroSelection and InitItemSelection hand these settings
		// to the selection panels.
		this.itemCountDisplaySettings.CacheSpriteId();

		this.InitHeroSelection();
		this.InitItemSelection();
		this.InitMessagePanel();
		this.InitNotificationPanel();
		this.InitWinModal();
		this.InitLoseModal();
		this.InitRestartModal();
		this.InitExitModal();

	    // The cheats button is shown only when dev mode is on.
	    this.cheatsButton.gameObject.SetActive(MainEngine.IsDevModeEnabled);
	}
	
	/// <summary>
	/// Called when the scene becomes active again. For a terminal state it re-syncs the summary
	/// with beforeAnimations false, so every counter and icon shows its final value with no
	/// animation.
	/// </summary>
	public void OnSceneActivated()
	{
		// Refresh UI based on level end state
		switch (levelState.LevelState)
		{
			// A failed level only needs the restart price and the gem total refreshed.
			case LevelState.LevelFailed:
				SyncRestartModalData();
				break;

			case LevelState.ExpeditionOver:
				// Refresh UI
				SyncLoseModalData(false);
				break;

			case LevelState.LevelCompleted:
				// Refresh UI
				SyncWinModalData(false);
				break;
		}
	}

	// HUD: Escape Countdown
	
	protected bool ShouldDisplayEscapeCountdown()
	{
		// True while escaping, and it stays true once the escape has been triggered, so the
		// countdown remains visible after the level moves on to another state.
		return (levelState.LevelState == LevelState.Escaping) ||
				levelState.EscapeWasTriggered;
	}
	
	/// <summary>
	/// Only the renderers are toggled. The text meshes stay active and keep receiving countdown
	/// text.
	/// </summary>
	protected void SetEscapeCountdownVisiblity(bool isVisible)
	{
		this.escapeText.renderer.enabled = isVisible;
		this.escapeCountdown.renderer.enabled = isVisible;
	}
	
	protected void UpdateEscapeCountdown()
	{
		// Update the countdown
		string countdownText = string.Format("{0:0.00}", levelState.EscapeTimeRemaining);
		// Two decimal places, so 7.5 seconds remaining shows as 7.50.
		this.escapeCountdown.SetText(countdownText);
	}
	
	// HUD: Message Panel

	protected void InitMessagePanel()
	{
		// Cache button sprite IDs
		messageBox.nextButtonOnSpriteId = this.HUDSpriteCollection.GetSpriteIdByName(messageBox.nextButtonOnSpriteName);
		// Sprite ids are resolved by name once here. Update then swaps the arrow sprites between
		// these ids as messages are paged.
		messageBox.nextButtonOffSpriteId = this.HUDSpriteCollection.GetSpriteIdByName(messageBox.nextButtonOffSpriteName);
		messageBox.prevButtonOnSpriteId = this.HUDSpriteCollection.GetSpriteIdByName(messageBox.prevButtonOnSpriteName);
		messageBox.prevButtonOffSpriteId = this.HUDSpriteCollection.GetSpriteIdByName(messageBox.prevButtonOffSpriteName);
		
		// Hook button events
		messageBox.closeButton.OnClick += this.OnMessageCloseButtonClicked;
		messageBox.nextButton.OnClick += this.OnMessageNextButtonClicked;
		messageBox.prevButton.OnClick += this.OnMessagePrevButtonClicked;
		
		// Hide panel
		this.CloseMessagePanel();

		// Notify failure condition
		DisplayMessageForState(levelState.LevelState);
	}


	// HUD: Notification Panel
	protected void InitNotificationPanel()
	{
	}

	// Modals

	// Modals: Win

	protected void InitWinModal()
	{
		// Button handlers are attached once. OnLevelStateChanged opens this modal later.
		winModal.nextLevelButton.OnClick += this.OnNextLevelButtonClicked;
		winModal.closePanelButton.OnClick += this.OnCloseMacGuffinPanel;
		winModal.viewCollectionButton.OnClick += this.OnViewCollectionClicked;

		if (MainEngine.CanRecordVideo())
		{
			winModal.shareReplayButton.OnClick += this.OnShareReplayClicked;
		}
		else
		{
			// Without video recording the share button is hidden and the next-level button moves
			// to the local origin, so the remaining button sits centred.
			winModal.nextLevelButton.transform.SetLocalPosition2D(Vector2.zero);
			winModal.shareReplayButton.gameObject.SetActive(false);
		}
	}

	// Modals: Lose

	protected void InitLoseModal()
	{
		// The serialized first mac guffin slot is both the template and slot 0 of the pool that
		// SyncLoseModalData grows by cloning it.
		loseModal.collectedMacGuffinCount = 0;
		loseModal.allCollectedMacGuffin = new List<MacGuffinDescriptionData>();
		loseModal.allCollectedMacGuffin.Add(loseModal.firstCollectedMacGuffin);
		// Captured once, before any sync moves slot 0, so every sync centres the row from the same
		// origin.
		loseModal.firstCollectedMacGuffinPosition = loseModal.firstCollectedMacGuffin.LocalTransform.position;
		loseModal.endGameButton.OnClick += this.OnEndGameButtonClicked;
		loseModal.leaderboardsButton.gameObject.SetActive(false);

		loseModal.unlockableItemsCount = 0;
		loseModal.allUnlockables = new List<ItemImageData>();
		// Unlockable items use the same template-as-slot-0 pooling, with their origin captured on
		// the next line.
		loseModal.allUnlockables.Add(loseModal.firstUnlockableItem);
		loseModal.firstUnlockableItemPosition = loseModal.firstUnlockableItem.LocalTransform.position;

		if (MainEngine.CanRecordVideo())
		{
			loseModal.shareReplayButton.OnClick += this.OnShareReplayClicked;
		}
		else
		{
			// Same single-button centring as the win modal when recording is unavailable.
			loseModal.endGameButton.transform.SetLocalPosition2D(Vector2.zero);
			loseModal.shareReplayButton.gameObject.SetActive(false);
		}
	}

	// Modals: Restart

	protected void InitRestartModal()
	{
		restartModal.acceptRestartButton.OnClick += this.OnAcceptRestartButtonClicked;
		restartModal.cancelRestartButton.OnClick += this.OnCancelRestartButtonClicked;
		restartModal.moreGemsButton.OnClick += this.OnMoreGemsButtonClicked;
	}

	// Modals: Exit

	protected void InitExitModal()
	{
		exitModal.acceptExitButton.OnClick += this.OnAcceptExitButtonClicked;
		exitModal.cancelExitButton.OnClick += this.OnCancelExitButtonClicked;
	}

	protected void SyncRestartModalData()
	{
		// Sync UI labels
		restartModal.gemCostLabel.SetText(MainEngine.Prices.Premium_RestartLevel.ToString());
		// Both the price and the current premium balance are read live from the engine on each
		// sync.
		restartModal.totalGemsLabel.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
	}
	
	/// <summary>
	/// Pays premium currency to revive the failed expedition. The balance read before the spend is
	/// used only for the analytics events.
	/// </summary>
	protected void OnAcceptRestartButtonClicked() {
		// get total gems pre purchase
		int totalGemsPrePurchase = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);
		
		// When the spend succeeds the expedition is revived. Otherwise the store opens on the hard
		// currency tab.
		if (MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, MainEngine.Prices.Premium_RestartLevel))
		{
			// Log purchase event
			GlobalFlurryManager.logEventWithParameters(
				AnalyticsEvents.ReviveExpeditionBuy,
				false,
				new string[] {"Price", MainEngine.Prices.Premium_RestartLevel.ToString(),
					"Currency Pre-Purchase", totalGemsPrePurchase.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
			
			// Log hard currency spent
			GlobalFlurryManager.logEventWithParameters(
				"Hard Currency Spent",
				false,
				new string[] {"Reason", "Level Restart",
					"Quantity", MainEngine.Prices.Premium_RestartLevel.ToString(),
					"Currency Pre-Purchase", totalGemsPrePurchase.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
			
			// Update the UI
			restartModal.totalGemsLabel.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(), 1.5f, 0.3f);
			MainEngine.PlaySoundBuy();

			// Resume the expedition with full health
			MainEngine.PlayerProgress.RefillAllHealth();
			// Refills every hero and resumes the expedition, undoing the EndExpedition that
			// OnLevelStateChanged already ran and saved when the level failed. The result is saved
			// before the reload.
			MainEngine.PlayerProgress.ExpeditionState.ResumeExpedition();
			MainEngine.PlayerProgress.Save();

			// Prevent buying twice, then reload the level
			restartModal.acceptRestartButton.collider.enabled = false;
			// The collider is switched off at once so a second tap during the one-second wait
			// cannot spend again. The reload goes on sequence, which runs on real time.
			sequence.AddAction(Actions.Delay(1f).Then(Actions.UpdateOnce(() => {
				MainEngine.ReloadCurrentScene(SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes);
			})));
		}
		else
		{
			GameScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Buying Level Restart");
		}
	}
	
	/// <summary>
	/// Declining the restart logs the cancel and the end of the expedition, closes the modal and
	/// sets ExpeditionOver, the state that OnLevelStateChanged answers with the lose summary.
	/// </summary>
	protected void OnCancelRestartButtonClicked()
	{
		// get total gems pre purchase
		int totalGemsPrePurchase = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);
		
		GlobalFlurryManager.logEventWithParameters(
			AnalyticsEvents.ReviveExpeditionCancel,
			false,
			new string[] {"Price", MainEngine.Prices.Premium_RestartLevel.ToString(),
				"Currency Pre-Purchase", totalGemsPrePurchase.ToString(),
				"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
		
		// Log end of expedition
		GlobalFlurryManager.logEventWithParameters(
			AnalyticsEvents.EndOfExpedition,
			false,
			MainEngine.PlayerProgress.GetEndExpeditionStats(false));
		
		MainEngine.PlaySoundBack();
		
		restartModal.modal.CloseModal();
		levelState.LevelState = LevelState.ExpeditionOver;
	}
	
	// Modals: Store and collection
	
	protected void OnMoreGemsButtonClicked()
	{
		// Opens the same store modal as the failed-spend path, tagged with a different source
		// string.
		GameScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "More Gems Button");
	}
	
	protected void OnCloseMacGuffinPanel() {
		// This only toggles the collection panel. SyncWinModalData fills its counters.
		winModal.macGuffinPanel.SetActive(false);
	}

	protected void OnViewCollectionClicked()
	{
		winModal.macGuffinPanel.SetActive(true);
		GlobalFlurryManager.logEventWithParameters(
			"ViewCollectionClicked",
			false,
			new string[] {"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
	}
	
	// Modals: Exit
	
	protected void OnAcceptExitButtonClicked()
	{
		// Confirming exit treats the level as completed. The state object is fetched fresh from
		// the scene and set to LevelCompleted, the state that OnLevelStateChanged handles with the
		// win flow.
		GameScene.Instance.FindLevelStateData().LevelState = LevelState.LevelCompleted;
		exitModal.modal.CloseModal();
	}

	protected void OnCancelExitButtonClicked()
	{
		exitModal.modal.CloseModal();
	}
	
	protected void OnEndGameButtonClicked()
	{
		// Stops the lose summary sound started when the lose modal opened, then leaves for team
		// setup.
		AkSoundEngine.PostEvent("Stop_Summary_Lose", this.gameObject);
		MainEngine.PlaySoundBack();
		MainEngine.SwitchToScene(MainEngine.TeamSetupSceneData, SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes);
	}

	protected void OnLeaderboardsClicked()
	{
		MainEngine.ShowLeaderboardUI();
	}
	
	protected void OnHelpButtonClicked()
	{
		MainEngine.SwitchToScene(MainEngine.HelpSceneData);
	}
	
	// HUD: Message Box
	
	protected void OnMessageCloseButtonClicked()
	{
		// The close button pages forward while messages remain. Only on the last message does it
		// hide the panel and clear the log.
		if (messageLog.HasNextMessage)
		{
			messageLog.ShowNextMessage();
		}
		else
		{
			CloseMessagePanel();
		}
	}
	
	protected void OnMessageNextButtonClicked()
	{
		messageLog.ShowNextMessage();
	}

	protected void OnMessagePrevButtonClicked()
	{
		messageLog.ShowPreviousMessage();
	}
	
	/// <summary>
	/// Hiding is paired with clearing, so a closed panel never reopens on an old message. Update
	/// reopens it when the log displays a new one.
	/// </summary>
	protected void CloseMessagePanel()
	{
		// Hide panel
		messageBox.root.SetActive(false);
		
		// Reset messages
		messageLog.ClearAllMessages();
	}

	protected void CloseNotificationPanel()
	{
		// Hide panel
		notificationBox.root.SetActive(false);

		// Update already hides the box when nothing is displayed. This call also empties the log.
		notificationLog.ClearAllNotifications();
	}

	// Hero Selection

	protected void OnHeroSelected(HeroSelectionOption selectedHero)
	{
		// Picking a follower plays the change sound and moves the highlight. Picking the current
		// leader plays the close sound and leaves the highlight as it is.
		if (selectedHero.heroData.IsLeader == false)
		{
			AkSoundEngine.PostEvent( "Play_Character_Slect_Change_Character", this.gameObject);
			heroSelectionControls.UpdateSelection(selectedHero);
		}
		else
		{
			AkSoundEngine.PostEvent( "Play_Close_Character_Select", this.gameObject);
		}

		// Leader state is requested in both cases, including for the hero who already leads.
		selectedHero.heroData.RequestLeaderState();
	}
	
	protected bool CanSelectHero(HeroSelectionOption selectedHero)
	{
		// Empty options and dead heroes (zero health) cannot be selected. The panel receives this
		// as its CanSelectPredicate.
		return ((selectedHero.heroData != null) && (selectedHero.heroData.UnitStats.Health > 0));
	}
	
	protected void InitHeroSelection()
	{
		// Initialize the selection display
		this.heroSelectionControls.Init(
			this.HUDSpriteCollection,
			GameScene.Instance.AdventurerParty,
			this.healthDisplaySettings,
			this.inputManager,
			this.uiManager);
		// The highlight starts on the party's current leader.
		this.heroSelectionControls.UpdateSelection(GameScene.Instance.AdventurerParty.Leader);
		
		// Assign events
		this.heroSelectionControls.OnSelectionAccepted += this.OnHeroSelected;
		// Together these route accepted picks to OnHeroSelected and gate them with the alive
		// check.
		this.heroSelectionControls.CanSelectPredicate = this.CanSelectHero;
	}
	
	// Item selection
	
	protected void OnItemSelected(ItemSelectionOption selectedItem)
	{
		// Each item type has its own use method. Nothing and any unlisted type fall through with
		// no effect, and CanSelectItem already refuses them.
		switch (selectedItem.itemType)
		{
			case ItemType.Bomb:
				UseBomb();
				break;
			
			case ItemType.HealingPotion:
				UseHealingPotion();
				break;
			
			case ItemType.InvulnerabilityPotion:
				UseInvulnerabilityPotion();
				break;
		}
	}

	protected void UseBomb()
	{
		// Disable item usage when level is completed
		if (levelState.LevelState != LevelState.Exploring &&
		    levelState.LevelState != LevelState.Escaping)
		{
		    // Besides completed levels, this also blocks use while the level is failed or the
		    // expedition is over.
		    return;
		}

		ServiceAdventurerPartyMember hero = GameScene.Instance.AdventurerParty.Leader;
		
		// A missing leader or prefab returns before the count is touched, so no bomb is lost.
		if ((hero == null) || (bombPrefab == null))
		{
			Debug.LogWarning("Unable to use bomb, no active hero or no bomb prefab");
			return;
		}
		
		// Remove bomb from inventory
		MainEngine.PlayerProgress.InventoryState.bombCount--;
		
		if (MainEngine.PlayerProgress.ExpeditionState.currentLevelPack == "tutorial")
		{
			// In the tutorial pack the count never drops below one: with one bomb the decrement
			// gives 0 and this line restores it to 1.
			MainEngine.PlayerProgress.InventoryState.bombCount = Mathf.Max(1, MainEngine.PlayerProgress.InventoryState.bombCount);
		}
		
		// Spawn bomb
		BombActiveData bomb = (BombActiveData)GameObject.Instantiate(bombPrefab);
		// The fuse length comes from the consumable settings and is set before ActivateBomb starts
		// the bomb.
		bomb.fuseDuration = MainEngine.ConsumableSettings.BombSettings.FuseDuration;
		// The bomb is parented under the local scene's transform and then placed at the leader's
		// 2D position.
		bomb.LocalTransform.parent = LocalScene.LocalTransform;
		bomb.LocalTransform.SetPosition2D(hero.LocalTransform.position);
		
		// Activate the bomb
		bomb.ActivateBomb();
		
		// Log consumable used event
		GlobalFlurryManager.logEventWithParameters(
			AnalyticsEvents.ConsummableUsed,
			false,
			new string[] {"Consummable Type", "Bomb",
				"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
				"Level Name", GameScene.Instance.SceneData.SceneName,
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
	}
	
	protected void UseHealingPotion()
	{
		// Disable item usage when level is completed
		if ((levelState.LevelState != LevelState.Exploring) &&
		    (levelState.LevelState != LevelState.Escaping))
		{
		    return;
		}

		ServiceAdventurerPartyMember hero = GameScene.Instance.AdventurerParty.Leader;
		
		if (hero == null)
		{
			Debug.LogWarning("Unable to use healing potion, no active hero");
			return;
		}
		
		// A hero at full health keeps the potion: this returns before the count is decremented or
		// anything is logged.
		if (hero.UnitStats.HasFullHealth == true)
		{
			return;
		}
		
		// Remove potion from inventory
		MainEngine.PlayerProgress.InventoryState.healingPotionCount--;

		// Log consumable used event
		GlobalFlurryManager.logEventWithParameters(
			AnalyticsEvents.ConsummableUsed,
			false,
			new string[] {"Consummable Type", "Healing Potion",
				"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
				"Level Name", GameScene.Instance.SceneData.SceneName,
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
		
		// The achievement thresholds use the health ratio from before healing, so 10 of 40 health
		// gives 0.25.
		float percentHealth = hero.UnitStats.Health / hero.UnitStats.MaxHealth;
		if (percentHealth <= AchievementHelper.HealingLowTarget)
		{
			AchievementHelper.ReportProgress(AchievementHelper.HealingLow, 1);
		}
		if (percentHealth >= AchievementHelper.HealingHighTarget)
		{
			AchievementHelper.ReportProgress(AchievementHelper.HealingHigh, 1);
		}
		
		// Heal hero
		float healingAmount = hero.UnitStats.MaxHealth * MainEngine.ConsumableSettings.HealingPotionSettings.HealingPower;
		// The heal is a fraction of max health rounded to a whole number. Max health 40 with
		// healing power 0.33 gives 13.2, which rounds to 13.
		healingAmount = Mathf.Round(healingAmount);
		hero.UnitStats.Health += healingAmount;
	}
	
	protected void UseInvulnerabilityPotion()
	{
		// Disable item usage when level is completed
		if ((levelState.LevelState != LevelState.Exploring) &&
		    (levelState.LevelState != LevelState.Escaping))
		{
		    return;
		}

		ServiceAdventurerPartyMember hero = GameScene.Instance.AdventurerParty.Leader;
		
		if (hero == null)
		{
			Debug.LogWarning("Unable to use invulnerability potion, no active hero");
			return;
		}

		// Drinking while already protected reports the AlreadyProtected achievement and returns
		// without using up the potion.
		if (hero.UnitStats.IsInvulnerable)
		{
			AchievementHelper.ReportProgress(AchievementHelper.AlreadyProtected, 1);
			return;
		}
		
		// Remove potion from inventory
		MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount--;

		// Log consumable used event
		GlobalFlurryManager.logEventWithParameters(
			AnalyticsEvents.ConsummableUsed,
			false,
			new string[] {"Consummable Type", "Protection Potion",
				"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
				"Level Name", GameScene.Instance.SceneData.SceneName,
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
		
		// Make hero invulnerable
		hero.UnitStats.MakeInvulnerableFor(MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Duration);
	}

	/// <summary>
	/// An item is selectable only while the inventory holds at least one of it. Nothing and any
	/// type not listed are never selectable.
	/// </summary>
	protected bool CanSelectItem(ItemSelectionOption selectedItem)
	{
		switch (selectedItem.itemType)
		{
			case ItemType.Nothing:
				return false;
			
			case ItemType.Bomb:
				return (MainEngine.PlayerProgress.InventoryState.bombCount > 0);
			
			case ItemType.HealingPotion:
				return (MainEngine.PlayerProgress.InventoryState.healingPotionCount > 0);
			
			case ItemType.InvulnerabilityPotion:
				return (MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount > 0);
		}
		
		return false;
	}

	protected void InitItemSelection()
	{
		// Initialize the selection display
		this.itemSelectionControls.Init(
			this.HUDSpriteCollection,
			this.itemCountDisplaySettings,
			this.inputManager,
			this.uiManager);
		
		// Assign events
		this.itemSelectionControls.OnSelectionAccepted += this.OnItemSelected;
		// Installs the inventory check above as the panel's selection gate and routes accepted
		// picks to OnItemSelected.
		this.itemSelectionControls.CanSelectPredicate = this.CanSelectItem;
	}

	// Data events
	
	protected override void RegisterDataEvents()
	{
		// Pause button
		this.pauseButton.OnClick += OnPauseButtonClicked;

		// Each += here is undone by the matching -= in UnregisterDataEvents, so the two lists must
		// be kept in step.
		this.cheatsButton.OnClick += OnCheatsButtonClicked;

		// Cache data references
		this.levelState.OnLevelStateChanged += OnLevelStateChanged;
		this.levelStats.OnCoinCountChanged += OnCoinCountChanged;
		this.levelStats.OnKeyCountChanged += OnKeyCountChanged;
	}

	protected override void UnregisterDataEvents()
	{
		// Pause button
		this.pauseButton.OnClick -= OnPauseButtonClicked;

		this.cheatsButton.OnClick -= OnCheatsButtonClicked;

		// Unregister cached data events
		this.levelState.OnLevelStateChanged -= OnLevelStateChanged;
		this.levelStats.OnCoinCountChanged -= OnCoinCountChanged;
		this.levelStats.OnKeyCountChanged -= OnKeyCountChanged;
	}
	
	// Level Stats - Coins
	protected void OnCoinCountChanged(LevelStatsData levelStats)
	{
		// Called for every coin change and once from InitializeInterface. Each update bounces the
		// counter.
		coinCounter.SetTextWithBounce(levelStats.CoinCount.ToString());
	}

		protected void OnKeyCountChanged(LevelStatsData levelStats)
	{
		// Up to one key per icon, each key gets its own icon. Beyond that a single icon plus a
		// number is shown. With three icons, two keys show icons 0 and 1, and five keys show icon
		// 0 with the text 5.
		int keyCount = levelStats.KeyCount;
		if (keyCount <= keyIcons.Length)
		{
			// Display key icons up to the key count and bounce the last key
			int i = 0;
			for (; i < keyCount; ++i)
			{
				keyIcons[i].renderer.enabled = true;
				// Every shown icon bounces on each change, not only the newest one.
				keyBounces[i].Bounce(1.5f, 0.5f);
			}

			// Continues from where the first loop stopped and hides the unused icons. With zero
			// keys every icon and the counter end up hidden.
			for (; i < keyIcons.Length; ++i)
			{
				keyIcons[i].renderer.enabled = false;
			}

			keyCounter.renderer.enabled = false;
		}
		else
		{
			// Display key icon and the key count
			keyIcons[0].renderer.enabled = true;
			// This branch always uses icon 0, so it needs at least one key icon.
			for (int i = 1; i < keyIcons.Length; ++i)
			{
				keyIcons[i].renderer.enabled = false;
			}

			keyCounter.renderer.enabled = true;
			keyCounter.SetTextWithBounce(levelStats.KeyCount.ToString());
		}
	}

	/// <summary>
	/// Fills the lose summary. With beforeAnimations true every mac guffin and item slot is made
	/// invisible so the ExpeditionOver animation can reveal them one by one. With false they are
	/// shown immediately.
	/// </summary>
	protected void SyncLoseModalData(bool beforeAnimations)
	{
		// Sync header
		loseModal.resultLabel.SetText(string.Format(loseModal.resultLabel.text, GameScene.Instance.LevelConfiguration.LevelName));

		// Sync stats
		loseModal.goldCollectedCounter.SetText(MainEngine.PlayerProgress.ExpeditionState.goldCollected.ToString());
		loseModal.gemsCollectedCounter.SetText(MainEngine.PlayerProgress.ExpeditionState.gemCollected.ToString());

		// Sync mac guffins
		List<int> macGuffinsCollected = MainEngine.PlayerProgress.ExpeditionState.macGuffinsCollected;
		List<MacGuffinDescriptionData> allCollectedMacGuffins = loseModal.allCollectedMacGuffin;
		
		// The template is also slot 0 of allCollectedMacGuffin, so it is repositioned by the loop
		// below; the row is centred from where it stood before the first sync.
		Vector3 macGuffinPos = loseModal.firstCollectedMacGuffinPosition;
		
		// Duplicate ids are counted per id below, so each distinct mac guffin gets one stack of
		// copies.
		int numCollected = macGuffinsCollected.Count;
		
		// Example: collected ids 100, 100, 201 give {100: 2, 201: 1}. With two stacks the row
		// spans 1.2 offsets, so it starts 0.6 offsets left of the template origin.
		Dictionary<int, int> collectedMacGuffins = new Dictionary<int, int>();
		foreach (int uid in macGuffinsCollected)
		{
			// TryGetValue leaves c at 0 for a new id, so the first sighting stores 1.
			int c = 0;
			collectedMacGuffins.TryGetValue(uid, out c);
			++c;
			collectedMacGuffins[uid] = c;
		}

		// Find the size of the collected mac guffins
		float baseOffset = (numCollected == 0) ? 0 : (collectedMacGuffins.Count -1 ) * (1.2f * loseModal.collectedMacGuffinOffset);
		
		// Centre them
		macGuffinPos.x -= (baseOffset/2);
		
		// Display placeholder for no mac guffins collected, otherwise display a hero's mac guffin
		if (macGuffinsCollected.Count > 0)
		{
			// The number of filled slots is kept for the ExpeditionOver animation, which reveals
			// exactly that many.
			loseModal.collectedMacGuffinCount = macGuffinsCollected.Count;
			int itemIdx = 0;
			int stackCount = 0;
			foreach (int uid in collectedMacGuffins.Keys)
			{
				for (int i = 0; i < collectedMacGuffins[uid]; ++i)
				{
					// Reuse one if it exists, otherwise create a new one
					MacGuffinDescriptionData item = null;
					// Slots are reused from the pool and cloned only when the pool is too short.
					// Clones share the template's parent.
					if (allCollectedMacGuffins.Count <= itemIdx)
					{
						item = GameObject.Instantiate(loseModal.firstCollectedMacGuffin) as MacGuffinDescriptionData;
						item.LocalTransform.parent = loseModal.firstCollectedMacGuffin.LocalTransform.parent;
						allCollectedMacGuffins.Add(item);
					}
					else
					{
						item = allCollectedMacGuffins[itemIdx];
					}
					
					// Set mac guffin
					item.id = uid;
					item.SetVisible(!beforeAnimations);
					item.UpdateMacGuffin();
					
					// Position mac guffin in the centre
					Vector3 pos = macGuffinPos;
					// Within a stack, each copy steps right by 0.15 offsets, wrapping every three
					// copies, and down by 0.15 offsets per copy. The second copy of id 100 sits
					// 0.15 right of and 0.15 below the first.
					pos.x += (i%3) * (loseModal.collectedMacGuffinOffset * 0.15f);
					pos.y -= (i) * (loseModal.collectedMacGuffinOffset * 0.15f);
					item.LocalTransform.position = pos;

					// itemIdx counts slots across all stacks, so after the loop it equals the
					// total number collected.
					++itemIdx;
				}

				++stackCount;

				// Prepare next position
				macGuffinPos = loseModal.firstCollectedMacGuffin.LocalTransform.position;
				// Slot 0 is placed exactly at the centred start because its step is zero.
				// Re-reading it and adding 1.2 offsets per finished stack therefore puts stack 1
				// at the start plus 1.2 offsets.
				macGuffinPos.x += stackCount * 1.2f * loseModal.collectedMacGuffinOffset;
			}
			
			// Hide the remaining items
			for (int i = macGuffinsCollected.Count; i < allCollectedMacGuffins.Count; ++i)
			{
				// Pool slots past the total, left over from an earlier and longer sync, are
				// hidden.
				allCollectedMacGuffins[i].SetVisible(false);
			}
		}
		else
		{
			// Display the first item as empty
			// Find the size of collected mac guffins
			loseModal.collectedMacGuffinCount = 1;
			
			// With nothing collected, the template shows a placeholder sprite and counts as one
			// slot so the animation still reveals it.
			loseModal.firstCollectedMacGuffin.UpdateMacGuffinSprite("macGuffinNull");
			loseModal.firstCollectedMacGuffin.SetVisible(!beforeAnimations);
		}
		
		// Calculate unlocked items
		List<EquipmentData> allEquipment = new List<EquipmentData>(MainEngine.Equipments.GetAllUnlockableEquipment());
		// At most maxUnlockableItems are shown, taken from the start of the unlockable list.
		int maxNum = Mathf.Min(allEquipment.Count, loseModal.maxUnlockableItems);
		
		// Sync unlockable items
		loseModal.unlockableItemsCount = maxNum;
		List<ItemImageData> allItemImageData = loseModal.allUnlockables;

		Vector3 unlockablePos = loseModal.firstUnlockableItemPosition;
		// Items are spaced one offset apart and centred. Three items start one offset left of the
		// origin and land at -1, 0 and +1 offsets.
		float unlockableWidth = (maxNum == 0) ? 0 : ((maxNum - 1) * loseModal.collectedMacGuffinOffset);

		// Centre them
		unlockablePos.x -= (unlockableWidth/2);

		for (int i = 0; i < maxNum; ++i)
		{
			// Reuse one if it exists, otherwise create a new one
			ItemImageData item = null;
			if (allItemImageData.Count <= i)
			{
				item = GameObject.Instantiate(loseModal.firstUnlockableItem) as ItemImageData;
				item.LocalTransform.parent = loseModal.firstUnlockableItem.LocalTransform.parent;
				allItemImageData.Add(item);
			}
			else
			{
				item = allItemImageData[i];
			}
			
			// Set equipment
			item.SetVisible(!beforeAnimations);
			// The flag passed with each item is true when that equipment was not listed in
			// unlockableOnStart.
			item.SetEquipmentData(allEquipment[i], !MainEngine.PlayerProgress.ExpeditionState.unlockableOnStart.Contains(allEquipment[i]));
			item.LocalTransform.position = unlockablePos;
			unlockablePos.x += loseModal.collectedMacGuffinOffset;
		}
		
		// Hide the remaining items
		for (int i = maxNum; i < allItemImageData.Count; ++i)
		{
			allItemImageData[i].SetVisible(false);
		}

		// The heading is hidden when there is nothing to list.
		loseModal.nowAvailableLabel.gameObject.SetActive(maxNum > 0);
	}
	
	/// <summary>
	/// Maps each of the nine stash ids to its counter on the win modal's collection panel. Any
	/// other id gives null.
	/// </summary>
	protected tk2dTextMesh FindMacGuffinStashCounter(int uid)
	{
		switch (uid)
		{
			case 100:
				return winModal.macGuffinCount1_1;
			case 101:
				return winModal.macGuffinCount1_2;
			case 102:
				return winModal.macGuffinCount1_3;
				
			case 200:
				return winModal.macGuffinCount2_1;
			case 201:
				return winModal.macGuffinCount2_2;
			case 202:
				return winModal.macGuffinCount2_3;
				
			case 300:
				return winModal.macGuffinCount3_1;
			case 301:
				return winModal.macGuffinCount3_2;
			case 302:
				return winModal.macGuffinCount3_3;
		}
		
		return null;
	}
	
	protected Transform FindMacGuffinStashPosition(int uid)
	{
		tk2dTextMesh macGuffinCounter = FindMacGuffinStashCounter(uid);
		if (macGuffinCounter == null)
		{
			return null;
		}
		
		// Returns the counter's parent transform, or null for an id that has no counter.
		return macGuffinCounter.transform.parent;
	}

	/// <summary>
	/// Fills the win summary. With beforeAnimations true the gold and gem counters read 0 and the
	/// double-gold badge stays hidden, so the win animation can count them up. With false the final
	/// values are shown.
	/// </summary>
	protected void SyncWinModalData(bool beforeAnimations)
	{
		// Sync header
		winModal.resultLabel.SetText(LocalizationManager.String("winpanel_title") + " - " + GameScene.Instance.LevelConfiguration.LevelName);

		// Sync level stats
		int levelGoldCollected = this.levelStats.GetValue(GameplayEventInt.CoinsCollected);
		int levelGemsCollected = this.levelStats.GetValue(GameplayEventInt.GemsCollected);
		if (beforeAnimations)
		{
			levelGoldCollected = 0;
			levelGemsCollected = 0;
		}
		
		// Sync  stats
		winModal.goldCollectedCounter.SetText(levelGoldCollected.ToString());
		winModal.gemsCollectedCounter.SetText(levelGemsCollected.ToString());
		
		bool hasDoubleGold = MainEngine.CurrencyManager.HasDoubleCoins;
		if (beforeAnimations)
		{
			hasDoubleGold = false;
		}
		winModal.doubleGold.SetActive(hasDoubleGold);
		
		// Sync stash data
		Dictionary<int, int> macGuffins = MainEngine.PlayerProgress.MacGuffins;
		int count = 0;
		
		// A real mac guffin counts as found when this stat is non-zero.
		bool foundMacGuffin = (levelStats.GetValue(GameplayEventInt.RealMcGuffinDiscovered) != 0);
		if (foundMacGuffin)
		{
			winModal.collectedMacGuffin.id = levelStats.CollectedMacGuffinId;
			winModal.collectedMacGuffin.UpdateMacGuffin();

			// The hero class comes from the id modulo 100, so 201 gives 1. An id whose remainder
			// matches none of the listed classes leaves the name text unchanged.
			switch ((HeroClass)(levelStats.CollectedMacGuffinId % 100))
			{
				case HeroClass.Tank:
					winModal.macGuffinName.SetText(LocalizationManager.String("knight_name").ToUpper() + "\nMACGUFFIN");
					break;
				case HeroClass.Range:
					winModal.macGuffinName.SetText(LocalizationManager.String("archer_name").ToUpper() + "\nMACGUFFIN");
					break;
				case HeroClass.Magic:
					winModal.macGuffinName.SetText(LocalizationManager.String("mage_name").ToUpper() + "\nMACGUFFIN");
					break;
			}
			
			// Hidden before animations so the stash row of the win sequence can show it and grow
			// it in.
			winModal.collectedMacGuffin.LocalGameObject.SetActive(!beforeAnimations);
		}
		else
		{
			// Without a find, the glow is switched off and the none sprite and text are shown.
			winModal.macGuffinGlow.SetActive(false);
			winModal.collectedMacGuffin.UpdateMacGuffinSprite("lootMacGuffinNone");
			winModal.macGuffinName.SetText(LocalizationManager.String("winpanel_nomacguffin").ToUpper());
		}
		
		// Each stash counter shows the stored count for its id, or 0 when the id has no entry.
		count = 0;
		macGuffins.TryGetValue(100, out count);
		winModal.macGuffinCount1_1.SetText(count.ToString());
		count = 0;
		macGuffins.TryGetValue(101, out count);
		winModal.macGuffinCount1_2.SetText(count.ToString());
		count = 0;
		macGuffins.TryGetValue(102, out count);
		winModal.macGuffinCount1_3.SetText(count.ToString());

		count = 0;
		macGuffins.TryGetValue(200, out count);
		winModal.macGuffinCount2_1.SetText(count.ToString());
		count = 0;
		macGuffins.TryGetValue(201, out count);
		winModal.macGuffinCount2_2.SetText(count.ToString());
		count = 0;
		macGuffins.TryGetValue(202, out count);
		winModal.macGuffinCount2_3.SetText(count.ToString());

		count = 0;
		macGuffins.TryGetValue(300, out count);
		winModal.macGuffinCount3_1.SetText(count.ToString());
		count = 0;
		macGuffins.TryGetValue(301, out count);
		winModal.macGuffinCount3_2.SetText(count.ToString());
		count = 0;
		macGuffins.TryGetValue(302, out count);
		winModal.macGuffinCount3_3.SetText(count.ToString());
	}

	// Level Events
	
	protected void OnLevelStateChanged(LevelStateData data)
	{
		// A failed level ends the expedition and saves at once. After 2.2 seconds it either offers
		// the paid restart or, on the first expedition, moves straight to ExpeditionOver.
		if (data.LevelState == LevelState.LevelFailed)
		{
			// From all adventurers
			// Check for achievement DungeonDeath success

			if (levelState.EscapeWasTriggered && (levelState.EscapeTimeRemaining <= 0))
			{
				// DungeonDeath counts failures where the escape timer had been started and had run
				// out.
				AchievementHelper.ReportProgress(AchievementHelper.DungeonDeath, 1);
			}

			// Sync data
			SyncRestartModalData();
			isAnimatingSummary = true;
			SequenceAction actions = new ActionDelay(2.2f);
			SequenceAction delayedActionCursor = actions;
			// The restart offer appears only when expeditionCounter is above 1.
			if (MainEngine.PlayerProgress.CompletionState.expeditionCounter > 1) {
				SequenceAction a = Actions.UpdateOnce(() => {
						restartModal.modal.OpenModal(string.Empty);
				});
				delayedActionCursor.Then(a);
				delayedActionCursor = a;
			}
			else {
				SequenceAction a = Actions.UpdateOnce(() => {
					levelState.LevelState = LevelState.ExpeditionOver;
				});
				delayedActionCursor.Then(a);
				delayedActionCursor = a;
			}
			// The delayed steps go on sequence, while EndExpedition and the saves below run
			// immediately.
			this.sequence.AddAction(actions);
			MainEngine.PlayerProgress.ExpeditionState.EndExpedition();

			MainEngine.PlayerProgress.Save();

			AchievementHelper.SaveAchievementProgress();
		}
		else if (data.LevelState == LevelState.ExpeditionOver)
		{
			// Ending the expedition reports progress, fills the lose summary with every slot
			// hidden, opens it and queues the reveal animation.
			AchievementHelper.ReportProgress(AchievementHelper.Expeditions, 1);

			LeaderboardHelper.ReportScore("YOUR_LEADERBOARD_ID", MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex);

			// Display result
			SyncLoseModalData(true);
			loseModal.modal.OpenModal(string.Empty);
			AkSoundEngine.PostEvent("Start_Summary_Lose", this.gameObject);

			isAnimatingSummary = true;

			SequenceAction actions = new ActionDelay(0.15f);
			SequenceAction delayedActionCursor = actions;
			
			// Stagger animations
			Vector2 startScale = Vector3.one;
			// Each slot pops from scale 1 towards 3 over 0.25 seconds, and the next slot starts
			// after a further 0.18 seconds.
			Vector2 overshotScale = 3f * Vector3.one;
			float transitionTime = 0.25f;
			float gapTime = 0.18f;
			
			// Mac guffins
			for (int i = 0;i < loseModal.collectedMacGuffinCount;++i)
			{
				// The loop bounds come from collectedMacGuffinCount and unlockableItemsCount,
				// which SyncLoseModalData set just above, and the pool slots are revealed in that
				// order.
				MacGuffinDescriptionData macGuffin = loseModal.allCollectedMacGuffin[i];
				SequenceAction show = Actions.UpdateOnce(() => { macGuffin.SetVisible(true); });
				SequenceAction anim = Actions.BounceTransformTimed(macGuffin.LocalTransform, startScale, overshotScale, transitionTime);
				SequenceAction play = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent("Play_Results_Zoom", this.gameObject); });
				SequenceAction gap = Actions.Delay(gapTime);
				// The gap becomes the new cursor, so the next slot chains after it.
				delayedActionCursor.Then(show, play, anim, gap);
				delayedActionCursor = gap;
			}
			
			// Items
			for (int i = 0;i < loseModal.unlockableItemsCount;++i)
			{
				ItemImageData gearItem = loseModal.allUnlockables[i];
				SequenceAction show = Actions.UpdateOnce(() => { gearItem.SetVisible(true); });
				SequenceAction anim = Actions.BounceTransformTimed(gearItem.LocalTransform, startScale, overshotScale, transitionTime);
				SequenceAction play = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent("Play_Results_Zoom", this.gameObject); });
				SequenceAction gap = Actions.Delay(gapTime);
				delayedActionCursor.Then(show, play, anim, gap);
				delayedActionCursor = gap;
			}

			// The last step clears the summary flag and stops any replay recording that is still
			// running.
			delayedActionCursor.Then(Actions.UpdateOnce(() => {
				isAnimatingSummary = false;

				if (MainEngine.CanRecordVideo())
				{
					if (Everyplay.SharedInstance.IsRecording())
					{
						Everyplay.SharedInstance.StopRecording();
					}
				}
			}));

			// Queued on animationSequence, apart from the restart and reload steps on sequence.
			animationSequence.AddAction(actions);
		}
		else if (data.LevelState == LevelState.LevelCompleted)
		{
			if (MainEngine.PlayerProgress.ExpeditionState.currentLevelPack == "tutorial")
			{
				AchievementHelper.ReportProgress(AchievementHelper.Tutorial, 1);
			}

			// Once the tutorial's rewards have been received, a later run of the tutorial pack
			// skips the win summary. It saves, ends the expedition and switches to team setup
			// after 2 seconds, returning before the countdown and message updates at the end of
			// this method.
			if (MainEngine.PlayerProgress.ExpeditionState.currentLevelPack == "tutorial" && MainEngine.PlayerProgress.CompletionState.hasReceivedTutorialRewardsBefore)
			{
				// Tutorial rewards were already received: skip rewards and advance

				bool isFirstTimeTutorial = !MainEngine.PlayerProgress.CompletionState.isTutorialCompleted;

				MainEngine.PlayerProgress.CompletionState.isTutorialCompleted = true;
				BaseSceneData newScene = null;

				// The found mac guffin is stored only on the first completion of the tutorial.
				if (isFirstTimeTutorial && levelStats.GetValue(GameplayEventInt.RealMcGuffinDiscovered)!= 0)
				{
					// Store mac guffin as collected immediately
					MainEngine.PlayerProgress.CollectedMacGuffin(levelStats.CollectedMacGuffinId);
				}

				// Ending and saving happen before the 2-second wait, so the queued switch only
				// moves the player on.
				MainEngine.PlayerProgress.ExpeditionState.EndExpedition();

				MainEngine.PlayerProgress.Save();

				AchievementHelper.SaveAchievementProgress();

				newScene = MainEngine.TeamSetupSceneData;

				sequence.AddAction(Actions.Delay(2.0f).Then(Actions.UpdateOnce(() => {
					MainEngine.PlaySoundForward();
					MainEngine.SwitchToScene(newScene, SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes);
				})));

				return;
			}


			// Account for current index
			MainEngine.PlayerProgress.CompletionState.bestLevelIndex = Mathf.Max(MainEngine.PlayerProgress.CompletionState.bestLevelIndex, MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex);

			// Report achievement
			if (levelState.EscapeWasTriggered && (levelState.EscapeTimeRemaining <= 2f))
			{
				// CloseCall needs the escape to finish with at most 2 seconds left.
				AchievementHelper.ReportProgress(AchievementHelper.CloseCall, 1);
			}

			// Report achievement escape artist
			if (levelState.EscapeWasTriggered && (levelInfo.escapeTime - levelState.EscapeTimeRemaining <= 5f))
			{
				// EscapeArtist compares time spent escaping. An escape time of 30 with 26 left
				// gives 4 seconds, which qualifies.
				AchievementHelper.ReportProgress(AchievementHelper.EscapeArtist, 1);
			}

			// Report achievement resilient
			if (MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex >= 4)
			{
				// This check uses the level index before it is advanced further down.
				AchievementHelper.ReportProgress(AchievementHelper.Resilient, 1);
			}
			
			// Report achievement for One Hero Alive - from adventurers party
			if (levelStats.GetValue(GameplayEventInt.StartingAdventurerCount) == 1)
			{
				// Uses the party size recorded when the level started.
				AchievementHelper.ReportProgress(AchievementHelper.OneHeroAlive, 1);
			}
			
			if (!AchievementHelper.DidTakeDamage)
			{
				AchievementHelper.ReportProgress(AchievementHelper.NoDamage, 1);
			}
			
			// Display result
			winModal.modal.OpenModal(string.Empty);
			// The modal opens first and is then filled with zeroed counters and a hidden mac
			// guffin, ready for the sequence below to count up.
			SyncWinModalData(true);

			// Prepare data
			bool foundMacGuffin = (levelStats.GetValue(GameplayEventInt.RealMcGuffinDiscovered) != 0);
			// The stash count is read before CollectedMacGuffin stores the new find later in this
			// branch, so the animation shows this count plus one.
			int count = 0;
			if (foundMacGuffin) {
				MainEngine.PlayerProgress.MacGuffins.TryGetValue(levelStats.CollectedMacGuffinId, out count);
			}
			
			bool hasDoubleGold = MainEngine.CurrencyManager.HasDoubleCoins;
			int levelGoldCollected = this.levelStats.GetValue(GameplayEventInt.CoinsCollected);
			int levelGemsCollected = this.levelStats.GetValue(GameplayEventInt.GemsCollected);
			
			// NoCollect needs both no gold and no mac guffin. Gems are not considered.
			if (levelGoldCollected == 0 && !foundMacGuffin) {
				AchievementHelper.ReportProgress(AchievementHelper.NoCollect, 1);
			}
			
			int goldPreDeposit = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);
			int gemsPreDeposit = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);
			
			isAnimatingSummary = true;

			// Currency animation
			winModal.goldParticleSystem.Stop();
			// Both particle systems are stopped so each plays only while its row animates.
			winModal.gemParticleSystem.Stop();
			float delayBeforeStart = 0.45f;
			float delayBetweenRows = 0.35f;
			
			// Each row is hung off delayedActionCursor, and the cursor then moves to that row's
			// last step. Rows therefore play one after another, starting 0.45 seconds in and
			// separated by 0.35 seconds.
			SequenceAction actions = Actions.Delay(delayBeforeStart);
			SequenceAction delayedActionCursor = actions;
			
			// Stagger animations
			
			// MacGuffin Stash
			{
				float duration = 0.25f;
				Vector2 fromScale = new Vector2(5f, 5f);
				Vector2 toScale = Vector2.one;
				Vector2 overshotScale = 1.25f * toScale;

				// The counter is looked up from the collected id. Its text becomes the stash count
				// plus one after the grow step.
				tk2dTextMesh macGuffinCounter = FindMacGuffinStashCounter(levelStats.CollectedMacGuffinId);
				SequenceAction showMacGuffin = Actions.GameObjectSetActive(winModal.collectedMacGuffin.LocalGameObject, true);
				SequenceAction grow = Actions.ScaleTimed(winModal.collectedMacGuffin.LocalTransform, fromScale, toScale, duration);
				SequenceAction popOut = Actions.BounceTransformTimed(winModal.collectedMacGuffin.transform, toScale, overshotScale, duration);
				// Without a find the glow step is an empty delay, so the chain keeps the same
				// shape.
				SequenceAction showGlow = foundMacGuffin ? Actions.UpdateOnce(() => {
					winModal.macGuffinGlow.SetActive(true);
				}) : Actions.Delay(0f);
				SequenceAction showText = Actions.UpdateOnce(() => { winModal.macGuffinName.gameObject.SetActive(true); });
				SequenceAction popInStash = Actions.TextMeshSetText(macGuffinCounter, (count+1).ToString());
				SequenceAction playMacGuffinZoom = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( "Play_Results_Zoom", this.gameObject); });
				SequenceAction delay = Actions.Delay(delayBetweenRows);
				
				// Row order: show the mac guffin and grow it from 5x to 1x over 0.25 seconds. Then
				// come the pop, zoom sound, glow and name, and last the stash count and the row
				// gap.
				delayedActionCursor.Then(showMacGuffin, grow.Then(popOut, playMacGuffinZoom, showGlow, showText).Then(popInStash, delay));
				delayedActionCursor = delay;
			}
			
			if (levelGoldCollected > 0) {
				SequenceAction playGoldParticles = Actions.UpdateOnce(() => { winModal.goldParticleSystem.Play(); });
				SequenceAction stopGoldParticles = Actions.UpdateOnce(() => { winModal.goldParticleSystem.Stop(); });
				// Count-up time scales with gold at a thousand per second and is clamped. 200 gold
				// takes 0.35 seconds, 800 takes 0.8 and 3000 takes 1.5.
				float duration = Mathf.Clamp((levelGoldCollected / 1000f), 0.35f, 1.5f);
				
				SequenceAction startGoldBeepLoop = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( "Start_Results_Beep_Loop", this.gameObject); });
				// The format prints a plus sign for positive values and a bare 0 for zero, so 250
				// shows as +250.
				SequenceAction goldCount = Actions.UpdateTextCounter(winModal.goldCollectedCounter, 0, levelGoldCollected, duration, "+#;-#;0");
				delayedActionCursor.Then(playGoldParticles, startGoldBeepLoop, goldCount);
				delayedActionCursor = goldCount;
				
				float bounceGemDuration = 0.3f;
				Vector2 bounceGemScale = new Vector2(1.3f, 1.3f);
				
				int goldCollectedTotal = levelGoldCollected;
				if (hasDoubleGold)
				{
					// With double coins, after a 0.3 second pause the counter is replaced by twice
					// the amount. The cursor then moves to the gold bounce so the beep stop
					// follows it.
					goldCollectedTotal *= 2;
					SequenceAction delay1 = Actions.Delay(0.3f);
					SequenceAction showDoubleText = Actions.GameObjectSetActive(winModal.doubleGold, true);
					SequenceAction popInDoubleGold = Actions.BounceTransformTimed(winModal.doubleGold.transform, Vector2.one, bounceGemScale, bounceGemDuration);
					SequenceAction playDoubleGoldZoom = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( "Play_Results_Zoom", this.gameObject); });
					SequenceAction setText = Actions.TextMeshSetText(winModal.goldCollectedCounter, goldCollectedTotal.ToString("+#;-#;0"));
					SequenceAction popInGold = Actions.BounceTransformTimed(winModal.goldCollectedRoot.transform, Vector2.one, bounceGemScale, bounceGemDuration);
					
					delay1.Then(showDoubleText, popInDoubleGold);
					delay1.Then(setText, playDoubleGoldZoom, popInGold);
					delayedActionCursor.Then(delay1);
					delayedActionCursor = popInGold;
				}
				
				SequenceAction stopGoldBeepLoop = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( "Stop_Results_Beep_Loop", this.gameObject); });
				SequenceAction popIn = Actions.BounceTransformTimed(winModal.goldCollectedCounter.transform, Vector2.one, bounceGemScale, bounceGemDuration);
				SequenceAction playGoldZoom = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( "Play_Results_Zoom", this.gameObject); });
				
				// After the count, or the doubling, the beep loop stops and the final bounce
				// plays. The particles stop after the zoom sound.
				delayedActionCursor.Then(stopGoldBeepLoop);
				delayedActionCursor.Then(popIn, playGoldZoom.Then(stopGoldParticles));
				delayedActionCursor = stopGoldParticles;
				
				SequenceAction delay = Actions.Delay(delayBetweenRows);
				delayedActionCursor.Then(delay);
				delayedActionCursor = delay;
			}
			
			if (levelGemsCollected > 0) {
				// Emits one gem particle per gem collected.
				SequenceAction emitGemParticles = Actions.UpdateOnce(() => { winModal.gemParticleSystem.Emit(levelGemsCollected); });
				
				float duration = 0.35f;
				float bounceGemDuration = 0.3f;
				Vector2 bounceGemScale = new Vector2(1.3f, 1.3f);
				
				// A single gem plays a one-shot beep. More than one starts the loop, which the
				// step after the count stops.
				SequenceAction startGemsBeep = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( (levelGemsCollected > 1 ? "Start_Results_Beep_Loop" : "Play_Results_Beep"), this.gameObject); });
				SequenceAction gemCount = Actions.UpdateTextCounter(winModal.gemsCollectedCounter, 0, levelGemsCollected, duration, "+#;-#;0");
				SequenceAction stopGemsBeepLoop = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( "Stop_Results_Beep_Loop", this.gameObject); });
				SequenceAction gemsBounce = Actions.BounceTransformTimed(winModal.gemsCollectedCounter.transform, Vector2.one, bounceGemScale, bounceGemDuration);
				SequenceAction gemsCount = Actions.TextMeshSetText(winModal.gemsCollectedCounter, levelGemsCollected.ToString());
				SequenceAction playGemsZoom = Actions.UpdateOnce(() => { AkSoundEngine.PostEvent( "Play_Results_Zoom", this.gameObject); });
				SequenceAction delay = Actions.Delay(delayBetweenRows);
				delayedActionCursor.Then(startGemsBeep, emitGemParticles, gemCount.Then(stopGemsBeepLoop).Then(gemsCount, playGemsZoom, gemsBounce.Then(delay)));
				delayedActionCursor = delay;
			}
			
			// Clears the summary flag and stops recording once every row has played.
			delayedActionCursor.Then(Actions.UpdateOnce(() => {
				isAnimatingSummary = false;

				if (MainEngine.CanRecordVideo())
				{
					if (Everyplay.SharedInstance.IsRecording())
					{
						Everyplay.SharedInstance.StopRecording();
					}
				}
			}));
			
			animationSequence.AddAction(actions);

			// Progress is updated right away while the animation is still running. The sequence
			// only changes what is displayed.
			int expeditionIndex = MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex + 1;
			// Update progress with the rewards
			MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex = expeditionIndex;
			if (hasDoubleGold)
			{
				// Doubling is applied to the stored reward here, matching the doubled figure the
				// animation shows.
				levelGoldCollected *= 2;
			}
			MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, levelGoldCollected);
			MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, levelGemsCollected);
			
			MainEngine.PlayerProgress.ExpeditionState.goldCollected += levelGoldCollected;
			MainEngine.PlayerProgress.ExpeditionState.gemCollected += levelGemsCollected;
			// Records the leader's class at the moment the level was completed.
			MainEngine.PlayerProgress.ExpeditionState.selectedHero = GameScene.Instance.AdventurerParty.Leader.UnitStats.HeroClass;
			// All three saved healths are zeroed first, so a class with no party member in the
			// level is stored at 0. Each present member then writes its current health.
			MainEngine.PlayerProgress.TankState.currentHealth = 0f;
			MainEngine.PlayerProgress.RangeState.currentHealth = 0f;
			MainEngine.PlayerProgress.MagicState.currentHealth = 0f;
			foreach(ServiceAdventurerPartyMember hero in GameScene.Instance.AdventurerParty.PartyMembers)
			{
				MainEngine.PlayerProgress.CharacterSaveStates[(int)hero.UnitStats.HeroClass].currentHealth = hero.UnitStats.Health;
			}
			
			if (foundMacGuffin)
			{
				// Store mac guffin
				MainEngine.PlayerProgress.CollectedMacGuffin(levelStats.CollectedMacGuffinId);
			}
			
			// A level run with a tutorial manager also marks the tutorial done and its rewards
			// received, which the early-return branch above checks on later runs of the tutorial
			// pack. It also ends the expedition.
			if (GameScene.Instance.FindTutorialManager() != null)
			{
				// first time tutorial complete
				MainEngine.PlayerProgress.CompletionState.isTutorialCompleted = true;
				MainEngine.PlayerProgress.CompletionState.hasReceivedTutorialRewardsBefore = true;
				MainEngine.PlayerProgress.ExpeditionState.EndExpedition();
			}
			
			// Log achievements
			AchievementHelper.ReportProgress(AchievementHelper.CollectCoins, levelGoldCollected);
			// Achievement totals use the gold after doubling.
			AchievementHelper.ReportProgress(AchievementHelper.CollectGems, levelGemsCollected);
			
			// One save after all reward and state changes covers them together.
			MainEngine.PlayerProgress.Save();
			
			AchievementHelper.SaveAchievementProgress();
		}
		else if (data.LevelState == LevelState.Exploring)
		{
			// Entering play starts a replay recording tagged with the level name when recording is
			// supported.
			if (MainEngine.CanRecordVideo())
			{
				Everyplay.SharedInstance.StartRecording();
				Everyplay.SharedInstance.SetMetadata("level_name", GameScene.Instance.LevelConfiguration.LevelName);
			}

			bool isTutorial = MainEngine.PlayerProgress.ExpeditionState.currentLevelPack == "tutorial";
			
			// Outside the tutorial pack, a mac guffin hint is queued on the interface controller's
			// notification log with a popup sound.
			if (!isTutorial) {
				GameScene.Instance.FindGameInterfaceController().NotificationLog.AppendNotification(GameScene.Instance.FindNotificationPool().macGuffinAvailableNotification);
				AkSoundEngine.PostEvent( "Play_Hint_Popup", this.gameObject);
			}

		}
		
		// Hide/show gui
		this.SetEscapeCountdownVisiblity(ShouldDisplayEscapeCountdown());
		
		// Notify state change
		DisplayMessageForState(levelState.LevelState);
	}
	
	protected void DisplayMessageForState(LevelState state)
	{
		switch (state)
		{
			case LevelState.Exploring:
				break;
			
			case LevelState.LevelCompleted:
				break;
			
			case LevelState.Escaping:
				break;
			
			case LevelState.LevelFailed:
				break;
		}
	}
	
	// Buttons
	
	protected void OnPauseButtonClicked()
	{
		// Disable pausing when level is not playing
		if (levelState.LevelState != LevelState.Exploring &&
			levelState.LevelState != LevelState.Escaping)
		{
			return;
		}

		// Opens the options modal as the pause menu and pauses any running recording.
		GameScene.Instance.OptionsModal.OpenModal(string.Empty);

		if (MainEngine.CanRecordVideo())
		{
			if (Everyplay.SharedInstance.IsRecording())
			{
				Everyplay.SharedInstance.PauseRecording();
			}
		}
	}

	protected void OnCheatsButtonClicked()
	{
		this.cheatsModal.OpenModal(string.Empty);
	}
	
	protected void OnNextLevelButtonClicked()
	{
		AkSoundEngine.PostEvent( "Stop_Results_Beep_Loop", this.gameObject);

		// A failed level returns to team setup with ads. Every other state goes forward.
		if (levelState.LevelState == LevelState.LevelFailed)
		{
			MainEngine.PlaySoundBack();
			MainEngine.SwitchToScene(MainEngine.TeamSetupSceneData, SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes | SceneSwitchOptions.DisplayAds);
		}
		else
		{
			MainEngine.PlaySoundForward();
			// When a tutorial manager is present, wasFirstTimeTutorial picks game preparation
			// without a loading screen, and otherwise team setup.
			if (GameScene.Instance.FindTutorialManager() != null)
			{
				// tutorial completed or exited, go to the next scene
				if (wasFirstTimeTutorial)
				{
					MainEngine.PlaySoundForward();
					MainEngine.SwitchToScene(MainEngine.GamePreparationSceneData, SceneSwitchOptions.UnloadOtherScenes);
				}
				else
				{
					MainEngine.SwitchToScene(MainEngine.TeamSetupSceneData, SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes);
				}
			}
			else
			{
				SceneSwitchOptions sceneSwitchOptions = SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes;
				bool levelPrepTutoCompleted = MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted;
				
				// Ads are added only after the level prep item tutorial is completed.
				if (levelPrepTutoCompleted)
				{
					sceneSwitchOptions = sceneSwitchOptions | SceneSwitchOptions.DisplayAds;
				}
				
				// The rating prompt needs gear unlocked and more than four expeditions.
				if (MainEngine.PlayerProgress.CompletionState.didUnlockGear && MainEngine.PlayerProgress.CompletionState.expeditionCounter > 4)
				{
					sceneSwitchOptions = sceneSwitchOptions | SceneSwitchOptions.ShowRating;
				}

				MainEngine.SwitchToScene(MainEngine.GamePreparationSceneData, sceneSwitchOptions);
			}
		}
	}
	
	protected void OnShareReplayClicked()
	{
		if (MainEngine.CanRecordVideo())
		{
			if (Everyplay.SharedInstance.IsRecording())
			{
				Everyplay.SharedInstance.StopRecording();
			}
			// A recording still in progress is stopped first so the last recording can be played.
			Everyplay.SharedInstance.PlayLastRecording();
		}
	}
	
	// UI
	
	protected void OnApplicationPause(bool paused)
	{
		// Unity calls this when the app is paused. Auto-pause opens the options modal only when no
		// modal is on screen and the level is being played.
		if (paused == true)
		{
			ModalData optionsModal = GameScene.Instance.OptionsModal;
			if (optionsModal.IsOpen == false &&
				GameScene.Instance.SceneModalState.TopModal == null)
			{
				// Check if its okay to auto pause
				if (levelState.LevelState == LevelState.Exploring || levelState.LevelState == LevelState.Escaping)
				{
					optionsModal.OpenModal(string.Empty);
				}
			}

			if (MainEngine.CanRecordVideo())
			{
				if (Everyplay.SharedInstance.IsRecording())
				{
					Everyplay.SharedInstance.PauseRecording();
				}
			}
		}
	}

	protected void Update()
	{
		// Update animation
		this.sequence.Update();

		// Update HUD readouts
		if (ShouldDisplayEscapeCountdown())
		{
			// The countdown text refreshes every frame while it is visible.
			UpdateEscapeCountdown();
		}
		
		// Update selection control panels
		this.heroSelectionControls.Update();
		// Both selection panels get their per-frame update from here.
		this.itemSelectionControls.Update();

		// Update summary animation
		animationSequence.Update();

		// Check if there is a new message
		if (messageLog.IsDisplayingMessage &&
			messageBox.messageLabel.text != messageLog.DisplayedMessage.Message)
		{
			// Show notification panel
			messageBox.root.SetActive(true);
			// A message counts as new when its text differs from the label. The panel is then
			// shown, bounced and its arrows refreshed once per change. A message with the same
			// text as the one on screen does not re-trigger this.
			messageBox.messageLabel.SetText(messageLog.DisplayedMessage.Message);

			// Bounce panel if animator available
			SystemBounce bouncer = messageBox.root.GetComponent<SystemBounce>();
			if (bouncer != null)
			{
				bouncer.Bounce(1.05f, 0.4f);
			}

			// Update arrow buttons
			messageBox.nextSprite.spriteId = messageLog.HasNextMessage ? messageBox.nextButtonOnSpriteId : messageBox.nextButtonOffSpriteId;
			// Each arrow switches to its on sprite only when there is a message to page to in that
			// direction.
			messageBox.prevSprite.spriteId = messageLog.HasPreviousMessage ? messageBox.prevButtonOnSpriteId : messageBox.prevButtonOffSpriteId;
		}

		// Check if there is a new notification
		if (notificationLog.IsDisplayingNotification)
		{
			notificationBox.root.SetActive(true);
			notificationBox.currentNotification = notificationLog.DisplayedNotification;
			notificationBox.currentNotification.transform.position = notificationBox.root.transform.position;
			// The shown notification is pinned to the box root each frame before the log is
			// advanced.
			notificationLog.Update();
		}
		else
		{
			notificationBox.root.SetActive(false);
			notificationBox.currentNotification = null;
		}

		// Escape, which Unity also reports for the Android back key, depends on what is open. With
		// no modal open it tries to pause. With the exit modal on top it cancels the exit, and
		// with any other modal on top it cancels the options modal's confirmation.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!GameScene.Instance.SceneModalState.HasModalOpen)
			{
				OnPauseButtonClicked();
			}
			else if (GameScene.Instance.SceneModalState.TopModal == exitModal.modal)
			{
				OnCancelExitButtonClicked();
			}
			else
			{
				GameScene.Instance.OptionsModal.GetComponent<SystemOptionsModalController>().CancelConfirmation();
			}
		}
	}

	public void OpenExitModal()
	{
		// The confirmation text depends on whether the escape was triggered.
		exitModal.exitText.SetText(levelState.EscapeWasTriggered ? LocalizationManager.String("confirm_exit_message") : LocalizationManager.String("confirm_exit_message_nomacguffin"));
		exitModal.modal.OpenModal(string.Empty);
	}
}
