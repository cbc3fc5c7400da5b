/*
 * Runs the pre-level screen, where two panels slide sideways: an items panel for refilling bombs,
 * healing potions and invulnerability potions, and a characters panel for healing or reviving
 * three heroes. All state is read from and written back to MainEngine.PlayerProgress and the
 * currency manager. Each purchase spends premium currency, unless the matching tutorial is still
 * incomplete, in which case it is free. When the modal stack empties, every display is refreshed
 * from saved state. Start must run before any panel transition, because the slide offsets use the
 * screen width it measures; Update must keep ticking the shared sequence for the slides to
 * advance.
 */
using System;
using UnityEngine;
using Cerulean.ExtensionMethods;

/// <summary>
/// Display fields are wired in the scene; most of them come in pairs (an active button and its
/// greyed twin, or a counter and its bounce effect) that the update methods keep in step.
/// </summary>
public class SystemGamePreparationController : BaseSystem
{
	/// <summary>
	/// Shown at the origin when the Items layout is current and pushed one screen width to the left
	/// when Characters is current.
	/// </summary>
	public GameObject itemsPanel;
	/// <summary>
	/// Parked one screen width to the right by Start, and slid back to the origin when the
	/// Characters layout is chosen.
	/// </summary>
	public GameObject charactersPanel;

	/// <summary>
	/// Made visible only when MainEngine.IsDevModeEnabled is set; see OnSceneActivated.
	/// </summary>
	public tk2dUIItem cheatsButton;
	public ModalData cheatModal;

	public tk2dUIItem toCharactersButton;
	public tk2dUIItem toItemsButton;

	/// <summary>
	/// Both start buttons call the same handler; itemsStartLevelButton is switched on only for
	/// level index 0.
	/// </summary>
	public tk2dUIItem startLevelButton;
	public tk2dUIItem itemsStartLevelButton;
	public tk2dUIItem storeButton;

	/// <summary>
	/// Shows the standard balance and opens the store on the soft currency tab.
	/// </summary>
	public tk2dUIItem standardCurrenyButton;
	public UIButtonHelper standardCurrencyValue;

	public tk2dUIItem premiumCurrencyButton;
	public UIButtonHelper premiumCurrencyValue;

	public tk2dUIItem backButton;
	public tk2dUIItem optionsButton;

	/// <summary>
	/// Each clickable button has a disabled twin, and EnableButton keeps exactly one of the two
	/// active.
	/// </summary>
	public UIButtonHelper healKnightButton;
	public UIButtonHelper healKnightDisabledButton;

	public UIButtonHelper healArcherButton;
	public UIButtonHelper healArcherDisabledButton;

	public UIButtonHelper healWizardButton;
	public UIButtonHelper healWizardDisabledButton;

	/// <summary>
	/// Refill buttons are enabled only while the inventory reports room for another item of that
	/// kind.
	/// </summary>
	public UIButtonHelper healingPotionsButton;
	public UIButtonHelper healingPotionsDisabledButton;
	public UIButtonHelper bombsButton;
	public UIButtonHelper bombsDisabledButton;

	public UIButtonHelper invulnerabilityPotionsButton;
	public UIButtonHelper invulnerabilityPotionsDisabledButton;

	public tk2dTextMesh titleText;
	/// <summary>
	/// Cost labels show "0" while the relevant tutorial is incomplete, because purchases are free
	/// in that phase.
	/// </summary>
	public tk2dTextMesh healTankCost;
	public tk2dTextMesh healRangeCost;
	public tk2dTextMesh healMagicCost;
	public tk2dTextMesh refillHealingPotionsCost;
	public tk2dTextMesh refillBombsCost;
	public tk2dTextMesh refillInvulnerabilityPotionsCost;

	public tk2dTextMesh healTankTitle;
	public tk2dTextMesh healRangeTitle;
	public tk2dTextMesh healMagicTitle;

	/// <summary>
	/// Shared by every SetHealthStatus call; OnSceneInitialized caches its sprite id before the
	/// first display is drawn.
	/// </summary>
	public HealthDisplaySettings healthDisplaySettings;

	/// <summary>
	/// Each health display is paired with a bounce effect that is played when its value is bought
	/// or refilled.
	/// </summary>
	public UnitHealthDisplay tankHealth;
	public SystemBounce bounceEffectTank;
	public UnitHealthDisplay rangeHealth;
	public SystemBounce bounceEffectRange;
	public UnitHealthDisplay magicHealth;
	public SystemBounce bounceEffectMagic;

	/// <summary>
	/// The same health-bar widget is reused for consumables, with the item count as current value
	/// and the configured capacity as the maximum.
	/// </summary>
	public UnitHealthDisplay healingPotionsHealth;
	public SystemBounce bounceEffectPotions;

	public UnitHealthDisplay bombsHealth;
	public SystemBounce bounceEffectBombs;

	public UnitHealthDisplay invulnerabilityPotionsHealth;
	public SystemBounce bounceEffectInvulnerability;

	// Tutorials
	public GameObject[] tutorialItemsElements;
	/// <summary>
	/// Shown only when at least one hero is hurt and the heal tutorial has not yet been completed.
	/// </summary>
	public GameObject[] tutorialHealElements;

	/// <summary>
	/// Hidden by their close buttons; this class never shows them.
	/// </summary>
	public GameObject messageBoxItems;
	public tk2dUIItem buttonCloseItemsMessage;

	public GameObject messageBoxHeal;
	public tk2dUIItem buttonCloseHealMessage;

	/// <summary>
	/// Filled from each hero's save in OnSceneInitialized; the UpdateXState methods then pick idle
	/// or death animations on them.
	/// </summary>
	public UnitAnimationData animationDataKnight;
	public UnitAnimationData animationDataArcher;
	public UnitAnimationData animationDataWizard;

	/// <summary>
	/// Runs on game time and is advanced from Update; the panel slides are queued on it.
	/// </summary>
	protected Sequence sequence;
	/// <summary>
	/// Horizontal offset, taken from the UI camera, that puts a panel fully off screen.
	/// </summary>
	protected float screenWidth;
	/// <summary>
	/// Records whether the heal tutorial was actually displayed, so starting the level marks it
	/// complete only in that case.
	/// </summary>
	protected bool showedHealTutorial;

	protected override void Awake()
	{
		base.Awake();

		// With Items as the default, the first OnSceneActivated slides to the items panel.
		this.currentLayout = LevelPrepLayout.Items;

		this.sequence = new Sequence(SequenceTimeSource.GameTime);
	}

	protected override void Start()
	{
		base.Start();

		// Screen width is read here rather than in Awake, and the characters panel is moved one
		// width to the right so that it starts off screen; the analytics call that follows reports
		// stock, each hero's health as a percentage of its maximum, both balances and progress
		// counters.
		this.screenWidth = LocalScene.FindTkCameraUI().ScreenExtents.width;
		this.charactersPanel.transform.SetLocalPosition2D(new Vector2(screenWidth, 0f));

		// Send flurry message

		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.ResourcesAvailable, false, new string[]{
			"Bomb Count", MainEngine.PlayerProgress.InventoryState.bombCount.ToString(),
			"Healing Potion Count", MainEngine.PlayerProgress.InventoryState.healingPotionCount.ToString(),
			"Protection Potion Count", MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount.ToString(),
			"Knight Health", (MainEngine.PlayerProgress.TankState.currentHealth/MainEngine.PlayerProgress.TankState.maxHealth*100.0f).ToString(),
			"Archer Health", (MainEngine.PlayerProgress.RangeState.currentHealth/MainEngine.PlayerProgress.RangeState.maxHealth*100.0f).ToString(),
			"Wizard Health", (MainEngine.PlayerProgress.MagicState.currentHealth/MainEngine.PlayerProgress.MagicState.maxHealth*100.0f).ToString(),
			"Hard Currency", MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(),
			"Soft Currency", MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(),
			"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
			"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
	}

	/// <summary>
	/// Every subscription here has a matching removal in UnregisterDataEvents, so handlers are
	/// never attached twice.
	/// </summary>
	protected override void RegisterDataEvents()
	{
		// Closing the last modal (store, options, cheats) triggers a full refresh, since those
		// modals can change currency or inventory.
		LocalScene.SceneModalState.OnModalStackChanged += OnModalStackChanged;

		this.cheatsButton.OnClick += OnCheatsClicked;

		this.optionsButton.OnClick += OnOptionsClicked;
		this.startLevelButton.OnClick += OnStartLevelClicked;
		this.itemsStartLevelButton.OnClick += OnStartLevelClicked;
		this.storeButton.OnClick += OnStoreClicked;

		this.standardCurrenyButton.OnClick += OnSoftCurrencyClicked;
		this.premiumCurrencyButton.OnClick += OnHardCurrencyClicked;

		this.backButton.OnClick += OnBackClicked;

		this.healKnightButton.OnClick += OnTankHealClicked;
		this.healArcherButton.OnClick += OnRangeHealClicked;
		this.healWizardButton.OnClick += OnMagicHealClicked;

		this.bombsButton.OnClick += OnBombsClicked;
		this.healingPotionsButton.OnClick += OnHealingPotionsClicked;
		this.invulnerabilityPotionsButton.OnClick += OnInvulnerabilityPotionsClicked;

		this.toCharactersButton.OnClick += OnCharactersButtonClicked;
		this.toItemsButton.OnClick += OnItemsButtonClicked;

		this.buttonCloseHealMessage.OnClick += OnCloseHealMessageClicked;
		this.buttonCloseItemsMessage.OnClick += OnCloseItemsMessageClicked;
	}

	/// <summary>
	/// Must remove exactly the handlers added in RegisterDataEvents, including both registrations
	/// of OnStartLevelClicked.
	/// </summary>
	protected override void UnregisterDataEvents()
	{
		LocalScene.SceneModalState.OnModalStackChanged -= OnModalStackChanged;

		this.cheatsButton.OnClick -= OnCheatsClicked;

		this.optionsButton.OnClick -= OnOptionsClicked;
		this.startLevelButton.OnClick -= OnStartLevelClicked;
		this.itemsStartLevelButton.OnClick -= OnStartLevelClicked;
		this.storeButton.OnClick -= OnStoreClicked;

		this.standardCurrenyButton.OnClick -= OnSoftCurrencyClicked;
		this.premiumCurrencyButton.OnClick -= OnHardCurrencyClicked;

		this.backButton.OnClick -= OnBackClicked;

		this.healKnightButton.OnClick -= OnTankHealClicked;
		this.healArcherButton.OnClick -= OnRangeHealClicked;
		this.healWizardButton.OnClick -= OnMagicHealClicked;

		this.bombsButton.OnClick -= OnBombsClicked;
		this.healingPotionsButton.OnClick -= OnHealingPotionsClicked;
		this.invulnerabilityPotionsButton.OnClick -= OnInvulnerabilityPotionsClicked;

		this.toCharactersButton.OnClick -= OnCharactersButtonClicked;
		this.toItemsButton.OnClick -= OnItemsButtonClicked;

		this.buttonCloseHealMessage.OnClick -= OnCloseHealMessageClicked;
		this.buttonCloseItemsMessage.OnClick -= OnCloseItemsMessageClicked;
	}

	public void OnSceneInitialized()
	{
		ExpeditionState expedition = MainEngine.PlayerProgress.ExpeditionState;
		// The level configuration is looked up by the current pack and index, and only its name is
		// used, for the title.
		var currentLevel = MainEngine.Levels.GetLevelConfiguration(expedition.currentLevelPack, expedition.currentLevelIndex);

		this.titleText.SetText(LocalizationManager.String("expedition") + " #" + MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount + " - " + currentLevel.LevelName);

		this.animationDataKnight.InitFromCharacterSave(MainEngine.PlayerProgress.TankState);
		this.animationDataArcher.InitFromCharacterSave(MainEngine.PlayerProgress.RangeState);
		this.animationDataWizard.InitFromCharacterSave(MainEngine.PlayerProgress.MagicState);

		// Must come before the UpdateHealth, UpdatePotions, UpdateBombs and UpdateProtection calls
		// below, which all pass these settings on.
		this.healthDisplaySettings.CacheSpriteId();

		// Count refreshes both balances at once, and passing false sets the text with no bounce
		// and no purchase sound.
		this.UpdateCurrencyValues(CurrencyType.Count, false);
		this.UpdateHealth(HeroClass.Tank);
		this.UpdateHealth(HeroClass.Range);
		this.UpdateHealth(HeroClass.Magic);
		this.UpdatePotions();
		this.UpdateBombs();
		this.UpdateProtection();

		// Costs and heal/revive labels depend on the tutorial flags and hero health, so they are
		// filled after the displays.
		this.UpdateCosts();
		this.UpdateLabels();

		// Tutorials

		foreach (GameObject tutorialElement in this.tutorialItemsElements)
		{
			// Item tutorial elements stay visible on every visit until a level is started from
			// this screen.
			tutorialElement.SetActive(!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted);
		}

		// should show the heal tutorial only if there is one character that is not at full health:
		bool shouldShowHealTutorial = false;
		// Chained ORs: with the knight at 100/100 and the archer at 40/80, the second line makes
		// the flag true and the third keeps it true.
		shouldShowHealTutorial = shouldShowHealTutorial || MainEngine.PlayerProgress.TankState.currentHealth < MainEngine.PlayerProgress.TankState.maxHealth;
		shouldShowHealTutorial = shouldShowHealTutorial || MainEngine.PlayerProgress.RangeState.currentHealth < MainEngine.PlayerProgress.RangeState.maxHealth;
		shouldShowHealTutorial = shouldShowHealTutorial || MainEngine.PlayerProgress.MagicState.currentHealth < MainEngine.PlayerProgress.MagicState.maxHealth;

		// Only the heal tutorial depends on injuries; if nobody is hurt it is not shown, and it
		// stays pending for a later visit.
		if (shouldShowHealTutorial && !MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted)
		{
			this.showedHealTutorial = true;

			foreach (GameObject tutorialElement in this.tutorialHealElements)
			{
				tutorialElement.SetActive(true);
			}
		}

		if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted)
		{
			// This event is logged on each entry to the screen for as long as the item tutorial
			// stays incomplete.
			GlobalFlurryManager.logEvent(AnalyticsEvents.TutorialLevelPrep, false);
		}

		// Show a different "start level" button if this is the first level, which
		// leads to the actual game without allowing to adjust characters
		if (MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex == 0)
		{
			// On the first level the start button on the items panel is shown and the characters
			// button is hidden, so the characters panel cannot be reached.
			this.itemsStartLevelButton.gameObject.SetActive(true);
			this.toCharactersButton.gameObject.SetActive(false);
		}
	}

	public void OnSceneActivated()
	{
		// The cheats button is re-evaluated on every activation, not just once at initialisation.
		this.cheatsButton.gameObject.SetActive(MainEngine.IsDevModeEnabled);

		// Replays the transition to the current layout, which re-runs the slide and re-enables the
		// consumable buttons when it ends.
		this.TransitionToLayout(this.currentLayout);
	}

	/// <summary>
	/// Hero classes other than Tank, Range and Magic are ignored.
	/// </summary>
	protected void UpdateHealth(HeroClass heroClass)
	{
		switch (heroClass)
		{
			case HeroClass.Tank:
				this.tankHealth.SetHealthStatus(MainEngine.PlayerProgress.TankState.currentHealth, MainEngine.PlayerProgress.TankState.maxHealth, this.healthDisplaySettings);
				break;
			case HeroClass.Range:
				this.rangeHealth.SetHealthStatus(MainEngine.PlayerProgress.RangeState.currentHealth, MainEngine.PlayerProgress.RangeState.maxHealth, this.healthDisplaySettings);
				break;
			case HeroClass.Magic:
				this.magicHealth.SetHealthStatus(MainEngine.PlayerProgress.MagicState.currentHealth, MainEngine.PlayerProgress.MagicState.maxHealth, this.healthDisplaySettings);
				break;
		}
	}

	/// <summary>
	/// Reads the heal tutorial flag, whereas UpdateCosts reads the item tutorial flag, so the two
	/// groups of prices can turn from "0" to real at different times.
	/// </summary>
	protected void UpdateLabels()
	{
		bool isTutorialVisible = !MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted;

		// A hero at zero or less health is offered a revive at the revive price; otherwise a heal
		// at the heal price.
		if (MainEngine.PlayerProgress.TankState.currentHealth <= 0f)
		{
			this.healKnightButton.Text = LocalizationManager.String("revive").ToUpper();
			this.healTankCost.SetText(isTutorialVisible ? "0" : MainEngine.Prices.Premium_Revive.ToString());
		}
		else
		{
			this.healKnightButton.Text = LocalizationManager.String("heal").ToUpper();
			this.healTankCost.SetText(isTutorialVisible ? "0" : MainEngine.Prices.Premium_Heal.ToString());
		}

		if (MainEngine.PlayerProgress.MagicState.currentHealth <= 0f)
		{
			this.healWizardButton.Text = LocalizationManager.String("revive").ToUpper();
			this.healMagicCost.SetText(isTutorialVisible ? "0" : MainEngine.Prices.Premium_Revive.ToString());
		}
		else
		{
			this.healWizardButton.Text = LocalizationManager.String("heal").ToUpper();
			this.healMagicCost.SetText(isTutorialVisible ? "0" : MainEngine.Prices.Premium_Heal.ToString());
		}

		if (MainEngine.PlayerProgress.RangeState.currentHealth <= 0f)
		{
			this.healArcherButton.Text = LocalizationManager.String("revive").ToUpper();
			this.healRangeCost.SetText(isTutorialVisible ? "0" : MainEngine.Prices.Premium_Revive.ToString());
		}
		else
		{
			this.healArcherButton.Text = LocalizationManager.String("heal").ToUpper();
			this.healRangeCost.SetText(isTutorialVisible ? "0" : MainEngine.Prices.Premium_Heal.ToString());
		}

		// A heal button is enabled only below maximum health, so a dead hero (0 of 100) gets an
		// enabled revive button and a hero at full health gets the disabled twin.
		this.EnableButton(this.healKnightButton, this.healKnightDisabledButton, MainEngine.PlayerProgress.TankState.currentHealth < MainEngine.PlayerProgress.TankState.maxHealth);
		this.EnableButton(this.healArcherButton, this.healArcherDisabledButton, MainEngine.PlayerProgress.RangeState.currentHealth < MainEngine.PlayerProgress.RangeState.maxHealth);
		this.EnableButton(this.healWizardButton, this.healWizardDisabledButton, MainEngine.PlayerProgress.MagicState.currentHealth < MainEngine.PlayerProgress.MagicState.maxHealth);
	}

	protected void UpdateCharacterStates()
	{
		// Called whenever the characters panel slides in, so the animations match current health.
		this.UpdateKnightState();
		this.UpdateArcherState();
		this.UpdateWizardState();
	}

	/// <summary>
	/// Refreshes a single hero after it has been healed; unknown classes are ignored.
	/// </summary>
	protected void UpdateCharacterState(HeroClass heroClass)
	{
		switch (heroClass)
		{
		case HeroClass.Tank:
			this.UpdateKnightState();
			break;
		case HeroClass.Range:
			this.UpdateArcherState();
			break;
		case HeroClass.Magic:
			this.UpdateWizardState();
			break;
		}
	}

	protected void UpdateKnightState()
	{
		// Death is played only when health is exactly zero; the animation is stopped first so that
		// death replaces whatever is running.
		if (MainEngine.PlayerProgress.TankState.currentHealth == 0f)
		{
			this.animationDataKnight.UnitBoneAnimation.Stop();
			this.animationDataKnight.UnitBoneAnimation.Play(this.animationDataKnight.DeathAnimationName);
		}
		else
		{
			// Idle is played without stopping, so a revived hero moves from death to idle.
			this.animationDataKnight.UnitBoneAnimation.Play(this.animationDataKnight.IdleAnimationName);
		}
	}

	protected void UpdateArcherState()
	{
		if (MainEngine.PlayerProgress.RangeState.currentHealth == 0f)
		{
			this.animationDataArcher.UnitBoneAnimation.Stop();
			this.animationDataArcher.UnitBoneAnimation.Play(this.animationDataArcher.DeathAnimationName);
		}
		else
		{
			this.animationDataArcher.UnitBoneAnimation.Play(this.animationDataArcher.IdleAnimationName);
		}
	}

	protected void UpdateWizardState()
	{
		if (MainEngine.PlayerProgress.MagicState.currentHealth == 0f)
		{
			this.animationDataWizard.UnitBoneAnimation.Stop();
			this.animationDataWizard.UnitBoneAnimation.Play(this.animationDataWizard.DeathAnimationName);
		}
		else
		{
			this.animationDataWizard.UnitBoneAnimation.Play(this.animationDataWizard.IdleAnimationName);
		}
	}

	
	protected void UpdatePotions()
	{
		// A count of 2 with a capacity of 3 is drawn like a unit at 2 of 3 health.
		this.healingPotionsHealth.SetHealthStatus(MainEngine.PlayerProgress.InventoryState.healingPotionCount,
												MainEngine.ConsumableSettings.HealingPotionSettings.Capacity, 
												this.healthDisplaySettings);
		// The refill button stays enabled only while CanRefillHealingPotions reports room for
		// more.
		this.EnableButton(this.healingPotionsButton, this.healingPotionsDisabledButton, MainEngine.PlayerProgress.InventoryState.CanRefillHealingPotions());
	}

	protected void UpdateBombs()
	{
		this.bombsHealth.SetHealthStatus(MainEngine.PlayerProgress.InventoryState.bombCount,
												MainEngine.ConsumableSettings.BombSettings.Capacity,
												this.healthDisplaySettings);
		this.EnableButton(this.bombsButton, this.bombsDisabledButton, MainEngine.PlayerProgress.InventoryState.CanRefillBombs());
	}

	protected void UpdateProtection()
	{
		this.invulnerabilityPotionsHealth.SetHealthStatus(MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount, 
														MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity,
														this.healthDisplaySettings);
		this.EnableButton(this.invulnerabilityPotionsButton, this.invulnerabilityPotionsDisabledButton, MainEngine.PlayerProgress.InventoryState.CanRefillInvulnerabilityPotions());
	}

	protected void UpdateCurrencyValues(CurrencyType type, bool animated = true)
	{
		// The buy sound plays once for an animated update, even when Count refreshes both labels.
		if (animated) MainEngine.PlaySoundBuy();

		// Standard and Premium refresh one label and Count refreshes both; other currency types
		// only get the optional sound.
		switch (type)
		{
			case CurrencyType.Standard:
				if (animated)
				{
					this.standardCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), 1.25f, 0.5f);
				}
				else
				{
					this.standardCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
				}
				break;
			case CurrencyType.Premium:
				if (animated)
				{
					this.premiumCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(), 1.25f, 0.5f);
				}
				else
				{
					this.premiumCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
				}
				break;
			case CurrencyType.Count:
				if (animated)
				{
					this.standardCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), 1.25f, 0.5f);
					this.premiumCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(), 1.25f, 0.5f);
				}
				else
				{
					this.standardCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
					this.premiumCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
				}
				break;
		}
	}

	protected void UpdateCosts()
	{
		// Refill prices read the item tutorial flag and show 0 while it is incomplete, in line
		// with the free refills in the click handlers; they are set only in OnSceneInitialized.
		bool isTutorialVisible = !MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted;
		int cost = 0;

		cost = isTutorialVisible ? 0 : MainEngine.Prices.Premium_RefillBombs;
		this.refillBombsCost.SetText(cost.ToString());
		cost = isTutorialVisible ? 0 : MainEngine.Prices.Premium_RefillHealingPotions;
		this.refillHealingPotionsCost.SetText(cost.ToString());
		cost = isTutorialVisible ? 0 : MainEngine.Prices.Premium_RefillInvulnerabilityPotions;
		this.refillInvulnerabilityPotionsCost.SetText(cost.ToString());
	}

	protected void OnModalStackChanged(SceneModalState modalState, ModalData previousModal)
	{
		// Runs only once every modal has closed, so values changed inside the store or cheats are
		// shown without animation after the fact.
		if (!modalState.HasModalOpen)
		{
			this.UpdateCurrencyValues(CurrencyType.Count, false);
			this.UpdateHealth(HeroClass.Tank);
			this.UpdateHealth(HeroClass.Range);
			this.UpdateHealth(HeroClass.Magic);
			this.UpdateBombs();
			this.UpdatePotions();
			this.UpdateProtection();
			this.UpdateLabels();
		}
	}

	protected void OnCheatsClicked()
	{
		// Opened with an empty string argument, as the options modal is.
		this.cheatModal.OpenModal(string.Empty);
	}

	protected void OnOptionsClicked()
	{
		MainEngine.PlaySoundForward();
		GamePreparationScene.Instance.OptionsModal.OpenModal(string.Empty);
	}

	/// <summary>
	/// Starting a level ends the item tutorial at once, but the heal tutorial only if it was
	/// actually shown.
	/// </summary>
	protected void OnStartLevelClicked()
	{
		// Mark this tutorial as done, so it won't appear anymore
		MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted = true;

		// However, if we did not complete the last tutorial,
		// then the heal step was not completed!
		if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted)
		{
			// If no hero was hurt on this visit the flag stays false, and the free heal tutorial
			// can appear on a later visit.
			MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted = showedHealTutorial;
		}

		// Progress and achievements are saved before the scene switch unloads this scene.
		MainEngine.PlayerProgress.Save();
		AchievementHelper.SaveAchievementProgress();

		MainEngine.StopMusic("Stop_Main_Menu");

		MainEngine.PlaySoundForward();
		// The game scene is loaded behind a loading screen with progress, and other scenes are
		// unloaded.
		MainEngine.SwitchToScene(MainEngine.GameSceneData, SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes | SceneSwitchOptions.ShowProgress);
	}

	protected void OnStoreClicked()
	{
		MainEngine.PlaySoundForward();
		// Each store entry point passes its own source string along with the tab to open.
		GamePreparationScene.Instance.OpenStoreModal(StoreTabs.Specials, "Store Button");
	}

	protected void OnHardCurrencyClicked()
	{
		MainEngine.PlaySoundForward();
		GamePreparationScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Hard Currency Button");
	}

	protected void OnSoftCurrencyClicked()
	{
		MainEngine.PlaySoundForward();
		GamePreparationScene.Instance.OpenStoreModal(StoreTabs.SoftCurrency, "Soft Currency Button");
	}

	private void OnBackClicked()
	{
		MainEngine.PlaySoundBack();
		// Other scenes are unloaded when returning to the previous one.
		MainEngine.SwitchToPreviousScene(SceneSwitchOptions.UnloadOtherScenes);
	}

	/// <summary>
	/// The bounce plays on every click, even when the heal returns early or the store opens
	/// instead.
	/// </summary>
	private void OnTankHealClicked()
	{
		this.Heal(HeroClass.Tank);
		this.bounceEffectTank.Bounce(1.25f, 0.5f);
	}
	private void OnRangeHealClicked()
	{
		this.Heal(HeroClass.Range);
		this.bounceEffectRange.Bounce(1.25f, 0.5f);
	}
	private void OnMagicHealClicked()
	{
		this.Heal(HeroClass.Magic);
		this.bounceEffectMagic.Bounce(1.25f, 0.5f);
	}

	/// <summary>
	/// Heals or revives one hero. It charges premium currency only after the heal tutorial is
	/// complete, opens the store if the charge fails, and refreshes the labels in every case except
	/// an early return for full health.
	/// </summary>
	private void Heal(HeroClass hero)
	{
		// cannot heal:
		if (MainEngine.PlayerProgress.CharacterSaveStates[(int)hero].currentHealth == MainEngine.PlayerProgress.CharacterSaveStates[(int)hero].maxHealth)
			return;

		// The balance is captured before spending, so analytics can report the amount held before
		// the purchase.
		int currencyBeforePurchase = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);

		int price = MainEngine.Prices.Premium_Heal;
		// Exactly zero health selects the revive price; for example a dead hero costs
		// Premium_Revive, and one at 10/100 costs Premium_Heal.
		if (MainEngine.PlayerProgress.CharacterSaveStates[(int)hero].currentHealth == 0f)
		{
			price = MainEngine.Prices.Premium_Revive;
		}

		// The short-circuit skips SpendCurrency entirely while the heal tutorial is incomplete, so
		// tutorial heals are free; Heal never sets the flag itself.
		if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted || MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, price))
		{
			// Send flurry message
			GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.HeroHealingBought, false, new string[]{
				"Hero Class", hero.ToString(),
				"Revive", (MainEngine.PlayerProgress.CharacterSaveStates[(int)hero].currentHealth == 0f).ToString(),
				"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
				"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});


			// When the heal is charged the balance label bounces and UpdateCurrencyValues plays
			// the buy sound; in the tutorial it is updated silently and the sound is played
			// separately below.
			this.UpdateCurrencyValues(CurrencyType.Premium, MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted);

			if (MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted)
			{
				GlobalFlurryManager.logEventWithParameters("Hard Currency Spent", false, new string[]{
					"Reason", MainEngine.PlayerProgress.CharacterSaveStates[(int)hero].currentHealth == 0f ? "Character Revive" : "Character Heal" ,
					"Quantity", price.ToString(),
					"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
			}

			if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted)
			{
				MainEngine.PlaySoundBuy();
			}

			// Revive versus heal has to be decided before RefillHealth, which would otherwise make
			// health non-zero.
			if (MainEngine.PlayerProgress.CharacterSaveStates[(int)hero].currentHealth == 0f)
			{
				AchievementHelper.ReportProgress(AchievementHelper.Revive, 1);
			}
			else
			{
				AchievementHelper.ReportProgress(AchievementHelper.Heal, 1);
			}


			// Update state
			MainEngine.PlayerProgress.CharacterSaveStates[(int)hero].RefillHealth();

			// Saved right after the refill, so the restored health persists even if the level is
			// never started.
			MainEngine.PlayerProgress.Save();

			this.UpdateCharacterState(hero);
			this.UpdateHealth(hero);
		}
		else
		{
			// Reached only when the heal tutorial is complete and SpendCurrency returned false.
			GamePreparationScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Hero Heal");
		}

		// Runs after both branches, so the button text switches from revive to heal and the button
		// greys out once health is at maximum.
		this.UpdateLabels();
	}

	protected void OnBombsClicked()
	{
		// Clicks do nothing once the bombs are full; each successful click adds a single bomb.
		if (MainEngine.PlayerProgress.InventoryState.CanRefillBombs())
		{
			int currencyBeforePurchase = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);

			// While the item tutorial is incomplete the refill is free and no currency is spent.
			if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted || MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, MainEngine.Prices.Premium_RefillBombs))
			{
				// Send flurry message
				GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.ConsumableBought, false, new string[]{
					"Consumable", "Bombs",
					"Currency Type", "Premium",
					"Price", MainEngine.Prices.Premium_RefillBombs.ToString(),
					"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});

				if (MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted)
				{
					GlobalFlurryManager.logEventWithParameters("Hard Currency Spent", false, new string[]{
						"Reason", "Bombs",
						"Quantity", MainEngine.Prices.Premium_RefillBombs.ToString(),
						"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
						"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
						"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
				}

				// Update state
				MainEngine.PlayerProgress.InventoryState.RefillOneBomb();

				this.bounceEffectBombs.Bounce(1.25f, 0.5f);
				this.UpdateCurrencyValues(CurrencyType.Premium, MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted);
				// The price label is hidden once the refill fills the last free slot.
				this.refillBombsCost.gameObject.SetActive(MainEngine.PlayerProgress.InventoryState.CanRefillBombs());

				if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted)
				{
					MainEngine.PlaySoundBuy();
				}
			}
			else
			{
				GamePreparationScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Buying Bombs");
			}

			// Called after both the purchase and the store-fallback branches, so the counter and
			// button state match the inventory.
			this.UpdateBombs();
		}
	}
	

	protected void OnHealingPotionsClicked()
	{
		// Same flow as OnBombsClicked, applied to healing potions: one potion per click, free
		// during the item tutorial.
		if (MainEngine.PlayerProgress.InventoryState.CanRefillHealingPotions())
		{
			int currencyBeforePurchase = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);

			if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted || MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, MainEngine.Prices.Premium_RefillHealingPotions))
			{
				// Send flurry message
				GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.ConsumableBought, false, new string[]{
					"Consumable", "Healing Potions",
					"Currency Type", "Premium",
					"Price", MainEngine.Prices.Premium_RefillHealingPotions.ToString(),
					"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});

				if (MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted)
				{
					GlobalFlurryManager.logEventWithParameters("Hard Currency Spent", false, new string[]{
						"Reason", "Healing Potion",
						"Quantity", MainEngine.Prices.Premium_RefillHealingPotions.ToString(),
						"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
						"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
						"Expedition Count", MainEngine.PlayerProgress.CompletionState.expeditionCounter.ToString()});
				}

				// Update state
				MainEngine.PlayerProgress.InventoryState.RefillOneHealingPotion();

				this.bounceEffectPotions.Bounce(1.25f, 0.5f);
				this.UpdateCurrencyValues(CurrencyType.Premium, MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted);
				this.refillHealingPotionsCost.gameObject.SetActive(MainEngine.PlayerProgress.InventoryState.CanRefillHealingPotions());

				if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted)
				{
					MainEngine.PlaySoundBuy();
				}
			}
			else
			{
				GamePreparationScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Buying Healing Potions");
			}

			this.UpdatePotions();
		}
	}

	/// <summary>
	/// Same flow as OnBombsClicked, applied to invulnerability potions, which analytics labels
	/// "Protection Potion".
	/// </summary>
	protected void OnInvulnerabilityPotionsClicked()
	{
		if (MainEngine.PlayerProgress.InventoryState.CanRefillInvulnerabilityPotions())
		{
			int currencyBeforePurchase = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);

			if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted || MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, MainEngine.Prices.Premium_RefillInvulnerabilityPotions))
			{
				// Send flurry message
				GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.ConsumableBought, false, new string[]{
					"Consumable", "Invulnerability Potions",
					"Currency Type", "Premium",
					"Price", MainEngine.Prices.Premium_RefillInvulnerabilityPotions.ToString(),
					"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});

				if (MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted)
				{
					GlobalFlurryManager.logEventWithParameters("Hard Currency Spent", false, new string[]{
						"Reason", "Protection Potion",
						"Quantity", MainEngine.Prices.Premium_RefillInvulnerabilityPotions.ToString(),
						"Currency Pre-Purchase", currencyBeforePurchase.ToString(),
						"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
						"Expedition Count", MainEngine.PlayerProgress.CompletionState.expeditionCounter.ToString()});
				}

				// Update state
				MainEngine.PlayerProgress.InventoryState.RefillOneInvulnerabilityPotion();

				this.bounceEffectInvulnerability.Bounce(1.25f, 0.5f);
				this.UpdateCurrencyValues(CurrencyType.Premium, MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted);
				this.refillInvulnerabilityPotionsCost.gameObject.SetActive(MainEngine.PlayerProgress.InventoryState.CanRefillInvulnerabilityPotions());

				if (!MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted)
				{
					MainEngine.PlaySoundBuy();
				}
			}
			else
			{
				GamePreparationScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Buying Invulnerability Potion");
			}

			this.UpdateProtection();
		}
	}

	protected void OnCharactersButtonClicked()
	{
		MainEngine.PlaySoundForward();
		this.TransitionToLayout(LevelPrepLayout.Characters);
	}

	protected void OnItemsButtonClicked()
	{
		MainEngine.PlaySoundBack();
		this.TransitionToLayout(LevelPrepLayout.Items);
	}

	protected void OnCloseHealMessageClicked()
	{
		this.messageBoxHeal.SetActive(false);
	}

	protected void OnCloseItemsMessageClicked()
	{
		this.messageBoxItems.SetActive(false);
	}

	/// <summary>
	/// The two panel layouts that TransitionToLayout switches between.
	/// </summary>
	protected enum LevelPrepLayout
	{
		Items,
		Characters
	}

	/// <summary>
	/// Updated only by the callback at the end of a slide, so while a slide runs it still holds the
	/// previous layout.
	/// </summary>
	protected LevelPrepLayout currentLayout;

	/// <summary>
	/// Queues two timed moves on the shared sequence: one slides the target panel to the origin,
	/// the other pushes the other panel one screen width off screen. The consumable buttons are
	/// disabled at the start and re-enabled when the second move ends, which is also when
	/// currentLayout changes.
	/// </summary>
	protected void TransitionToLayout(LevelPrepLayout layout)
	{
		// Fancy manual transition!
		float time = 0.35f;

		if (layout == LevelPrepLayout.Characters)
		{
			// The panel is activated before it slides in, and the hero animations are refreshed so
			// the panel shows up-to-date idle or death poses.
			this.charactersPanel.SetActive(true);
			this.UpdateCharacterStates();

			this.sequence.AddAction(Actions.UpdateOnce(delegate()
			{
				this.EnableButtonInteraction(false);
			}).Then(Actions.MoveToLocalTimed(this.charactersPanel.transform,Vector2.zero, time)));
			// The items panel is sent to minus screenWidth, off the left edge.
			this.sequence.AddAction(Actions.MoveToLocalTimed(this.itemsPanel.transform, screenWidth * -Vector2.right, time).Then(Actions.UpdateOnce(delegate()
			{
				currentLayout = layout;
				this.EnableButtonInteraction(true);
			})));
		}
		else if (layout == LevelPrepLayout.Items)
		{
			// Neither transition deactivates the outgoing panel; it is only moved off screen.
			this.itemsPanel.SetActive(true);

			this.sequence.AddAction(Actions.UpdateOnce(delegate()
			{
				this.EnableButtonInteraction(false);
			}).Then(Actions.MoveToLocalTimed(this.itemsPanel.transform, Vector2.zero, time)));
			// The characters panel returns to plus screenWidth, the same spot Start put it in.
			this.sequence.AddAction(Actions.MoveToLocalTimed(this.charactersPanel.transform, screenWidth * Vector2.right, time).Then(Actions.UpdateOnce(delegate() 
			{
				currentLayout = layout;
				this.EnableButtonInteraction(true);
			})));

		}
	}

	/// <summary>
	/// Only the three consumable buttons are toggled; heal, navigation and start buttons stay
	/// clickable during a slide.
	/// </summary>
	protected void EnableButtonInteraction(bool enabled)
	{
		this.bombsButton.enabled = enabled;
		this.healingPotionsButton.enabled = enabled;
		this.invulnerabilityPotionsButton.enabled = enabled;
	}

	/// <summary>
	/// Shows exactly one button of a pair: true makes the clickable one visible, false the disabled
	/// twin.
	/// </summary>
	protected void EnableButton(UIButtonHelper enabledButton, UIButtonHelper disabledButton, bool enabled)
	{
		enabledButton.gameObject.SetActive(enabled);
		disabledButton.gameObject.SetActive(!enabled);
	}

	protected void Update()
	{
		// The sequence has to be ticked every frame, or queued slides never advance.
		this.sequence.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!GamePreparationScene.Instance.SceneModalState.HasModalOpen)
			{
				// Escape with no modal open goes back to the items panel; during a slide toward
				// Characters, currentLayout still reads Items, so the key is ignored.
				if (this.currentLayout != LevelPrepLayout.Items)
				{
					this.TransitionToLayout(LevelPrepLayout.Items);
				}
			}
			// modal open
			else
			{
				// With any modal open, Escape cancels a pending confirmation on the options modal
				// controller.
				GamePreparationScene.Instance.OptionsModal.GetComponent<SystemOptionsModalController>().CancelConfirmation();
			}
		}
	}
}
