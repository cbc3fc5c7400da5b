/*
 * Runs the team setup screen. Here the player picks one of three hero classes, browses that
 * class's equipment list, unlocks and equips gear, and pays to start an expedition. Awake builds
 * the per-class lists, the touch timers and the cost array. RefreshUI rebuilds each class's panel
 * list, and SelectHeroClass then pushes the chosen class's saved equipment into slot icons,
 * character textures, stats and costs. A panel tap goes from OnItemDown through OnItemRelease to
 * OnItemSelected and UpdateActiveItem, which writes into MainEngine.PlayerProgress; the Update
 * helpers then redraw labels and badges from that shared save state. The costs array filled by
 * UpdateHeroCost feeds UpdateExpeditionCost, whose total the start button spends, while a tutorial
 * path guides the player with hint arrows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SmoothMoves;

/// <summary>
/// Arrays keyed by hero class here are indexed with (int)HeroClass, and the per-class save states
/// in MainEngine.PlayerProgress.CharacterSaveStates are read the same way, so the class enum values
/// and those array orders must stay aligned.
/// </summary>
public class SystemTeamSetupController : BaseSystem {

	// Public Settings
	// ---------------

	public ItemPanelData	equipmentPanelPrefab;
	/// <summary>
	/// Prefab used instead of equipmentPanelPrefab when the player's UnlockedEquipment set lacks
	/// the item's uid; AddEquipmentToList picks between the two.
	/// </summary>
	public ItemPanelData	lockedEquipmentPanelPrefab;
	public ListTitleData	listTitlePrefab;
	/// <summary>
	/// One content root per class, holding that class's panels and tier titles; SelectHeroClass
	/// keeps only the selected root active and hands it to scrollList as its content container.
	/// </summary>
	public GameObject		equipmentListContentTank;
	public GameObject		equipmentListContentMagic;
	public GameObject		equipmentListContentRange;

	/// <summary>
	/// Character rigs shown one at a time by SelectHeroClass; SwapTexture paints equipment textures
	/// onto the rig of the selected class.
	/// </summary>
	public BoneAnimation	animationTank;
	public BoneAnimation	animationRange;
	public BoneAnimation	animationMagic;

	/// <summary>
	/// Class whose list, slots and stats are on screen. Change it through SelectHeroClass so every
	/// dependent view is refreshed; it also indexes CharacterSaveStates throughout.
	/// </summary>
	public HeroClass		selectedHeroClass;

	/// <summary>
	/// Largest vertical touch movement that still counts as a tap. Beyond it, Update stops the hold
	/// timer and OnItemRelease does not treat the release as a tap, so dragging the list never
	/// equips.
	/// </summary>
	public float			touchThreshold;
	/// <summary>
	/// Durations handed to the Timers built in Awake; the floats are passed by value, so editing
	/// these fields after Awake does not change the running timers.
	/// </summary>
	public float			tapTime;
	public float			doubleTapTime;
	public float			holdTime;

	public tk2dTextMesh 	knightNameText;
	public tk2dTextMesh 	archerNameText;
	public tk2dTextMesh 	wizardNameText;

	/// <summary>
	/// Awake sets this area's visible length and the collider's height to the same computed value,
	/// so the touchable region matches what is shown.
	/// </summary>
	public tk2dUIScrollableArea scrollList;
	public BoxCollider scrollListCollider;

	public tk2dUIItem		buttonFacebook;
	public tk2dUIItem		buttonTank;
	/// <summary>
	/// Shown by UpdateNewUnlockBadges when some Tank item can be unlocked outright; the Gems badge
	/// beside it appears only when none can but one can be unlocked with gems. The Magic and Range
	/// badges follow the same rule.
	/// </summary>
	public GameObject		newBadgeTank;
	public GameObject		newBadgeTankGems;
	public tk2dUIItem		buttonMagic;
	public GameObject		newBadgeMagic;
	public GameObject		newBadgeMagicGems;
	public tk2dUIItem		buttonRange;
	public GameObject		newBadgeRange;
	public GameObject		newBadgeRangeGems;
	public tk2dUIItem		buttonStartExpedition;
	public tk2dUIItem		buttonRemoveAll;
	/// <summary>
	/// Shown in place of buttonRemoveAll whenever UpdateRemoveAllButton finds nothing above tier 0
	/// equipped, or no gear has ever been unlocked.
	/// </summary>
	public tk2dUIItem		buttonRemoveAllDisabled;
	public tk2dUIItem		buttonStore;
	public tk2dUIItem		buttonBack;
	public tk2dUIItem		buttonOptions;
	/// <summary>
	/// These buttons open the store on the matching currency tab; the displayed balances live in
	/// standardCurrencyValue and premiumCurrencyValue instead.
	/// </summary>
	public UIButtonHelper	buttonSoftCurrency;
	public UIButtonHelper	buttonHardCurrency;

	public tk2dUIItem		buttonCloseMessageBox;

	/// <summary>
	/// Selection highlights; SelectHeroClass enables only the renderer belonging to the selected
	/// class.
	/// </summary>
	public tk2dSprite		selectedTank;
	public tk2dSprite		selectedMagic;
	public tk2dSprite		selectedRange;
	/// <summary>
	/// Each slot icon takes its sprite from the equipped item's iconSpriteName in UpdateActiveItem
	/// and plays a SpriteScaleTween when an item is equipped by tap.
	/// </summary>
	public tk2dSprite		headSlotIcon;
	public tk2dSprite		bodySlotIcon;
	public tk2dSprite		mainHandSlotIcon;
	public tk2dSprite		offHandSlotIcon;
	/// <summary>
	/// Boost values written by UpdateItemPowerValues: Health for head, DefensePower for body,
	/// AttackPower for main hand, and a class-dependent boost for off hand.
	/// </summary>
	public tk2dTextMesh		headSlotValue;
	public tk2dTextMesh		bodySlotValue;
	public tk2dTextMesh		mainHandSlotValue;
	public tk2dTextMesh		offHandSlotValue;
	
	/// <summary>
	/// Gold cost of the item in each slot, written by UpdateItemCosts, or "0" for an empty slot.
	/// </summary>
	public tk2dTextMesh		headSlotCost;
	public tk2dTextMesh		bodySlotCost;
	public tk2dTextMesh		mainHandSlotCost;
	public tk2dTextMesh		offHandSlotCost;

	/// <summary>
	/// Markers whose renderers UpdateVisualItem enables when the matching customEquipment slot
	/// holds an item, meaning that slot's look is overridden.
	/// </summary>
	public tk2dSprite		customHeadSlotIcon;
	public tk2dSprite		customBodySlotIcon;
	public tk2dSprite		customMainHandSlotIcon;
	public tk2dSprite		customOffHandSlotIcon;
	
	public tk2dTextMesh		textHealthValue;
	public tk2dTextMesh		textDefenseValue;
	public tk2dTextMesh		textAttackValue;
	/// <summary>
	/// Only one of the block, crit and magic rows is visible at a time, chosen by class in
	/// UpdateStatsLabels.
	/// </summary>
	public GameObject		blockStatsValue;
	public tk2dTextMesh		textBlockValue;
	public GameObject		critStatsValue;
	public tk2dTextMesh		textCritValue;
	public GameObject		magicStatsValue;
	public tk2dTextMesh		textMagicValue;
	/// <summary>
	/// Per-class sums of equipped goldCost, written by UpdateHeroCost.
	/// </summary>
	public tk2dTextMesh		tankCost;
	public tk2dTextMesh		magicCost;
	public tk2dTextMesh		rangeCost;
	/// <summary>
	/// The enabled and disabled start buttons show the same total. UpdateExpeditionCost turns both
	/// red when the total exceeds the standard currency balance.
	/// </summary>
	public tk2dTextMesh		expeditionCostButtonText;
	public tk2dTextMesh		expeditionCostButtonDisabledText;

	public UIButtonHelper	standardCurrencyValue;
	public UIButtonHelper	premiumCurrencyValue;

	public tk2dUIItem		headSlotButton;
	public tk2dUIItem		bodySlotButton;
	public tk2dUIItem		offHandSlotButton;
	public tk2dUIItem		mainHandSlotButton;

	/// <summary>
	/// When the modal stack changes with this as the previous modal, OnModalStackChanged refreshes
	/// currencies and runs a full RefreshUI. RefreshUI shows its button only in dev mode.
	/// </summary>
	public ModalData		cheatsModal;
	public tk2dUIItem		buttonCheats;

	/// <summary>
	/// Event names posted through PostSoundEvent; a null or empty name posts nothing, so any of
	/// these may be left blank.
	/// </summary>
	public string			equipSoundEvent;
	public string			unlockSoundEvent;
	public string			buySoundEvent;
	public string			changeCharacterSoundEvent;
	public string			cameraSoundEvent;
	public string			removeAllSoundEvent;

	/// <summary>
	/// Counters for three MacGuffin tiers per class. The Update*MacGuffinCounts methods fill them
	/// and switch each between goldenCountFont and regularCountFont according to which tiers can be
	/// unlocked.
	/// </summary>
	public tk2dTextMesh 	tankTier1MacGuffinCount;
	public tk2dTextMesh 	tankTier2MacGuffinCount;
	public tk2dTextMesh 	tankTier3MacGuffinCount;
	public tk2dTextMesh 	rangeTier1MacGuffinCount;
	public tk2dTextMesh 	rangeTier2MacGuffinCount;
	public tk2dTextMesh 	rangeTier3MacGuffinCount;
	public tk2dTextMesh 	magicTier1MacGuffinCount;
	public tk2dTextMesh 	magicTier2MacGuffinCount;
	public tk2dTextMesh 	magicTier3MacGuffinCount;
	public tk2dFontData 	goldenCountFont;
	public tk2dFontData 	regularCountFont;

	/// <summary>
	/// Tutorial steps are addressed by name; this class uses SwitchChar, Unlock, Equip, Visual and
	/// Begin.
	/// </summary>
	public TutorialManagerData tutorialManager;
	/// <summary>
	/// Per-class hint objects used by the tutorial to point at a class button. A class's hint is
	/// cleared when its button is pressed.
	/// </summary>
	public GameObject hintTank;
	public GameObject hintRange;
	public GameObject hintMagic;

	/// <summary>
	/// Holds the three hero rigs and the image service that OnButtonShareClicked uses to render the
	/// share image.
	/// </summary>
	public PartyImageSettings partyImageSettings;

	/// <summary>
	/// Modal definitions whose buttons are wired in RegisterDataEvents; their labels are also
	/// written from UpdateCurrencyValues, UpdateExpeditionCost and OnItemTryUnlockWithGems.
	/// </summary>
	public NotEnoughFundsModalDefinition modalNotEnoughFundsDef;
	public MissingMacGuffinModalDefinition modalMissingMacGuffinDef;


	// Private Properties
	// ------------------

	// General

	protected List<HeroClass>					tutoViewedHeroes;

	// Touch Helpers

	protected Vector2							lastTouchPosition;
	/// <summary>
	/// Touch position recorded at press; Update and OnItemRelease measure vertical drift against
	/// it.
	/// </summary>
	protected Vector2							currentTouchStartPosition;
	/// <summary>
	/// Panel item pressed last, set in OnItemDown; Update reads its live touch to cancel a hold
	/// once the finger drifts.
	/// </summary>
	protected tk2dUIItem						selectedUIItem;

	/// <summary>
	/// Per-class equipment in display order. Each list's Count at insert time sets a panel's
	/// listIndex and vertical position, so it is cleared together with the panels in
	/// PopulateEquipmentListForHeroClass.
	/// </summary>
	protected List<EquipmentData>[]				equipmentLists;
	
	/// <summary>
	/// Timers driven by Update with frame delta. The tap timer bounds how long a press may last and
	/// still count as a tap.
	/// </summary>
	protected Timer								holdTimer;
	protected Timer								tapTimer;
	protected Timer								doubleTapTimer;
	protected bool								holdTimerExpired = false;
	protected int								tapCount = 0;

	/// <summary>
	/// Gold cost of each hero's equipped set, indexed by (int)HeroClass. It has four slots, of
	/// which this class writes the three class indices; UpdateExpeditionCost sums all four.
	/// </summary>
	protected int[]								costs;
	/// <summary>
	/// Cached total from UpdateExpeditionCost. It is spent by the start button and reported in
	/// analytics, so it must be recomputed after any equipment change.
	/// </summary>
	protected int 								expeditionCost;

	/// <summary>
	/// Vertical step per item panel. Tier titles take 80% of listTitleHeight, 28.8 units, in
	/// layout, content length and scroll math alike.
	/// </summary>
	private float								itemPanelHeight		= 112f;
	private float								listTitleHeight		= 36f;

	/// <summary>
	/// Runs timed actions on game time and is ticked from Update; StartExpeditionSequence uses it
	/// to delay a paid launch by one second.
	/// </summary>
	protected Sequence 							sequence;
	/// <summary>
	/// Item awaiting confirmation in the missing-MacGuffin modal. OnItemTryUnlockWithGems sets it
	/// and OnModalUnlockWithGemsClicked consumes it, so the modal must be opened through the
	/// former.
	/// </summary>
	protected SystemUnlockItem					itemUnlockWithGems;

	// Initialization
	// --------------

	protected override void Awake() {

		base.Awake();

		// One list per class, indexed by (int)HeroClass, so the three class values must fall in
		// 0..2.
		equipmentLists = new List<EquipmentData>[3];

		for (int i=0; i<3; ++i) {
			equipmentLists[i] = new List<EquipmentData>();
		}

		// Timers are built here from the inspector values and get their expiry handlers in
		// RegisterDataEvents.
		holdTimer = new Timer(holdTime);
		tapTimer = new Timer(tapTime);
		doubleTapTimer = new Timer(doubleTapTime);

		// Four slots, indexed by (int)HeroClass; see the costs field.
		costs = new int[4];
		sequence = new Sequence(SequenceTimeSource.GameTime);

		// Negates the UI camera's screen-extents height and subtracts 200. For example, a height
		// of -768 gives 768 - 200 = 568. The collider and the scroll area get the same value so
		// their touch and visible regions agree.
		float visibleHeight = -LocalScene.FindTkCameraUI().ScreenExtents.height - 200;
		var size = scrollListCollider.size;
		size.y = visibleHeight;
		scrollListCollider.size = size;
		scrollList.VisibleAreaLength = visibleHeight;
	}


	/// <summary>
	/// Grants achievements for unlocks made earlier, once: it only runs while the retroactive flag
	/// is unset and the local social user is authenticated, and otherwise retries on a later
	/// initialization.
	/// </summary>
	public void OnSceneInitialized() {
		if (!AchievementHelper.DidRetroactiveGearUnlockCheck && Social.localUser.authenticated )
		{
			// The first-unlock achievement is reported when the save says gear was unlocked
			// before.
			if (MainEngine.PlayerProgress.CompletionState.didUnlockGear)
			{
				AchievementHelper.ReportProgress(AchievementHelper.FirstUnlock, 1);
			}

			// For each unlocked uid, looks up its class and tier and reports the tier achievement
			// when that whole tier is unlocked for the class.
			foreach(int equipmentUID in MainEngine.PlayerProgress.UnlockedEquipment) { 
				EquipmentData equip = MainEngine.Equipments.GetEquipement(equipmentUID);
				HeroClass heroClass = equip.heroClass;
				int tier = equip.tier;

				if (UnlockedAllTierForClass(tier, heroClass))
				{
					PostUnlockAllAchievement(tier, heroClass);
				}
			}

			// Setting and saving the flag keeps this pass from running again.
			AchievementHelper.DidRetroactiveGearUnlockCheck = true;
			AchievementHelper.SaveAchievementProgress();
		}
	}

	public void OnSceneActivated() {

		// A new list on each activation. During the tutorial it holds the classes the player has
		// not yet switched to.
		tutoViewedHeroes = new List<HeroClass>();

		// With the tutorial done, clears it, then selects the class of the first item unlockable
		// with MacGuffins or gems and scrolls to that item.
		if(MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted) {
			tutorialManager.Clear();
			ScrollToFirstUnlockableNoArrows(true);
		}
		else {
			// Starts with all three classes and then drops the current one, leaving the two still
			// to visit.
			tutoViewedHeroes.Add(HeroClass.Magic);
			tutoViewedHeroes.Add(HeroClass.Tank);
			tutoViewedHeroes.Add(HeroClass.Range);
			tutoViewedHeroes.Remove(selectedHeroClass);

			// No gear unlocked yet: hints go on the two other classes and scrolling is locked
			// until HighlightUnlockCharacter re-enables it after a class switch.
			if(!MainEngine.PlayerProgress.CompletionState.didUnlockGear) {
				hintTank.SetActive(selectedHeroClass != HeroClass.Tank);
				hintRange.SetActive(selectedHeroClass != HeroClass.Range);
				hintMagic.SetActive(selectedHeroClass != HeroClass.Magic);
				scrollList.enabled = false;
			}
			else {
				// Gear already unlocked, so the switch and unlock steps are dropped. Arrows go on
				// unlocked but unequipped items, the class ShowEquipArrows settles on is selected,
				// and the list scrolls toward the first arrowed panel.
				tutorialManager.RemoveTutorialStep("SwitchChar");
				tutorialManager.RemoveTutorialStep("Unlock");

				HeroClass heroClassWithEquip = selectedHeroClass;
				ItemPanelData panelToScrollTo;
				ShowEquipArrows(true, true, ref heroClassWithEquip, out panelToScrollTo);
				SelectHeroClass(heroClassWithEquip);
				ScrollToPanel(panelToScrollTo);
			}

			tutorialManager.ShowMessageBox();
		}

		// Re-applies the current scroll value now that the content container may have changed.
		scrollList.ScrollTo(scrollList.Value);
		// CurrencyType.Count refreshes both balances; false skips the bounce and the buy sound.
		UpdateCurrencyValues(CurrencyType.Count, false);
		UpdateExpeditionCost();
	}

	public void OnSceneDeactivated() {

	}

	/// <summary>
	/// Tutorial step after the first class switch. It re-enables scrolling and puts arrows on items
	/// unlockable with MacGuffins alone. It lights the hint of the class holding the first such
	/// item in Tank, Range, Magic order, then lets ScrollToFirstUnlockable refine the hints and
	/// scroll.
	/// </summary>
	protected void HighlightUnlockCharacter() {
		HeroClass heroClassToUnlock;
		ItemPanelData panel = null;

		scrollList.enabled = true;
		if (ShowUnlockArrows(true, false, out heroClassToUnlock, out panel)) {
			hintTank.SetActive(heroClassToUnlock == HeroClass.Tank);
			hintRange.SetActive(heroClassToUnlock == HeroClass.Range);
			hintMagic.SetActive(heroClassToUnlock == HeroClass.Magic);
			ScrollToFirstUnlockable();
		}
	}

	/// <summary>
	/// Acts only before any gear is unlocked. It hints the class holding the first unlockable item
	/// unless that class is already selected; if it is selected, it scrolls to the item instead.
	/// Example: the first unlockable is Range while Magic is selected, so hintRange turns on and no
	/// scroll happens.
	/// </summary>
	protected void ScrollToFirstUnlockable() {
		HeroClass heroClassToUnlock;
		ItemPanelData panel = null;

		if(!MainEngine.PlayerProgress.CompletionState.didUnlockGear) {
			if (ShowUnlockArrows(true, false, out heroClassToUnlock, out panel)) {
				hintTank.SetActive(heroClassToUnlock == HeroClass.Tank && selectedHeroClass != HeroClass.Tank);
				hintRange.SetActive(heroClassToUnlock == HeroClass.Range && selectedHeroClass != HeroClass.Range);
				hintMagic.SetActive(heroClassToUnlock == HeroClass.Magic && selectedHeroClass != HeroClass.Magic);
				if (heroClassToUnlock == selectedHeroClass) {
					ScrollToPanel(panel);
				}
			}
		}
	}

	/// <summary>
	/// Passing show false hides every unlock arrow, but the scan still finds the first item
	/// unlockable with MacGuffins or gems. That item's class is selected and the list scrolls to
	/// it; nothing changes when no item qualifies.
	/// </summary>
	protected void ScrollToFirstUnlockableNoArrows(bool selectHero = false) {
		HeroClass heroClassToUnlock;
		ItemPanelData panel = null;

		if (ShowUnlockArrows(false, true, out heroClassToUnlock, out panel)) {
			SelectHeroClass(heroClassToUnlock);
			ScrollToPanel(panel);
		}
	}

	// Events
	// ------

	// Event Registration
	// ------------------

	protected override void RegisterDataEvents() {
		
		// Base registration runs first. UnregisterDataEvents removes the same set and calls the
		// base last, so any handler added here needs a matching removal there. Panel tap handlers
		// are attached per panel in AddEquipmentToList instead.
		base.RegisterDataEvents();

		LocalScene.SceneModalState.OnModalStackChanged += OnModalStackChanged;

		// Only the hold and double-tap timers get expiry handlers; the tap timer is only polled
		// through RemainingTime.
		holdTimer.OnTimerExpired += OnHoldTimerExpired;
		doubleTapTimer.OnTimerExpired += OnDoubleTapTimerExpired;

		buttonFacebook.OnClick += OnButtonShareClicked;
		buttonTank.OnClick += OnButtonTankClicked;
		buttonMagic.OnClick += OnButtonMagicClicked;
		buttonRange.OnClick += OnButtonRangeClicked;
		buttonRemoveAll.OnClick += OnButtonRemoveAllClicked;
		buttonBack.OnClick += OnButtonBackClicked;
		buttonStartExpedition.OnClick += OnButtonStartExpeditionClicked;
		buttonStore.OnClick += OnButtonStoreClicked;
		buttonHardCurrency.OnClick += OnButtonHardCurrencyClicked;
		buttonSoftCurrency.OnClick += OnButtonSoftCurrencyClicked;
		buttonOptions.OnClick += OnButtonOptionsClicked;
		buttonCloseMessageBox.OnClick += OnButtonCloseMessageBoxClicked;

		headSlotButton.OnClick += OnButtonHeadSlotClicked;
		bodySlotButton.OnClick += OnButtonBodySlotClicked;
		offHandSlotButton.OnClick += OnButtonOffHandSlotClicked;
		mainHandSlotButton.OnClick += OnButtonMainHandSlotClicked;

		buttonCheats.OnClick += OnButtonCheatsClicked;

		// The missing-MacGuffin modal's currency button reuses the main hard currency handler,
		// which opens the store without closing that modal first.
		modalNotEnoughFundsDef.buttonBack.OnClick += OnModalBackButtonClicked;
		modalNotEnoughFundsDef.buttonGetMoreCoins.OnClick += OnModalGetMoreCoinsClicked;
		modalNotEnoughFundsDef.buttonSoftCurrency.OnClick += OnModalCurrencyClicked;

		modalMissingMacGuffinDef.buttonCancel.OnClick += OnModalCancelClicked;
		modalMissingMacGuffinDef.buttonUnlock.OnClick += OnModalUnlockWithGemsClicked;
		modalMissingMacGuffinDef.buttonHardCurrency.OnClick += OnButtonHardCurrencyClicked;
	}
	
	protected override void UnregisterDataEvents() {

		LocalScene.SceneModalState.OnModalStackChanged -= OnModalStackChanged;

		holdTimer.OnTimerExpired -= OnHoldTimerExpired;
		doubleTapTimer.OnTimerExpired -= OnDoubleTapTimerExpired;

		buttonFacebook.OnClick -= OnButtonShareClicked;
		buttonTank.OnClick -= OnButtonTankClicked;
		buttonMagic.OnClick -= OnButtonMagicClicked;
		buttonRange.OnClick -= OnButtonRangeClicked;
		buttonRemoveAll.OnClick -= OnButtonRemoveAllClicked;
		buttonBack.OnClick -= OnButtonBackClicked;
		buttonStartExpedition.OnClick -= OnButtonStartExpeditionClicked;
		buttonStore.OnClick -= OnButtonStoreClicked;
		buttonHardCurrency.OnClick -= OnButtonHardCurrencyClicked;
		buttonSoftCurrency.OnClick -= OnButtonSoftCurrencyClicked;
		buttonOptions.OnClick -= OnButtonOptionsClicked;
		buttonCloseMessageBox.OnClick -= OnButtonCloseMessageBoxClicked;

		headSlotButton.OnClick -= OnButtonHeadSlotClicked;
		bodySlotButton.OnClick -= OnButtonBodySlotClicked;
		offHandSlotButton.OnClick -= OnButtonOffHandSlotClicked;
		mainHandSlotButton.OnClick -= OnButtonMainHandSlotClicked;

		buttonCheats.OnClick -= OnButtonCheatsClicked;

		modalNotEnoughFundsDef.buttonBack.OnClick -= OnModalBackButtonClicked;
		modalNotEnoughFundsDef.buttonGetMoreCoins.OnClick -= OnModalGetMoreCoinsClicked;
		modalNotEnoughFundsDef.buttonSoftCurrency.OnClick -= OnModalCurrencyClicked;

		modalMissingMacGuffinDef.buttonCancel.OnClick -= OnModalCancelClicked;
		modalMissingMacGuffinDef.buttonUnlock.OnClick -= OnModalUnlockWithGemsClicked;
		modalMissingMacGuffinDef.buttonHardCurrency.OnClick -= OnButtonHardCurrencyClicked;
		base.UnregisterDataEvents();
	}

	private void OnButtonCloseMessageBoxClicked() {
		tutorialManager.HideMessageBox();
	}

	/// <summary>
	/// Closes the not-enough-funds modal before opening the store on the soft currency tab; the
	/// last argument is the source label passed to OpenStoreModal.
	/// </summary>
	private void OnModalCurrencyClicked() {
		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.SetupNotEnoughCurrencyBuy, false,
		        new string[] {
					"Expedition Cost", expeditionCost.ToString()
				});
		modalNotEnoughFundsDef.modalData.CloseModal();
		MainEngine.PlaySoundForward();
		TeamSetupScene.Instance.OpenStoreModal(StoreTabs.SoftCurrency, "Not Enough Funds - Soft Currency Button");
	}

	/// <summary>
	/// Same flow as OnModalCurrencyClicked, with balance and expedition count added to the
	/// analytics event.
	/// </summary>
	private void OnModalGetMoreCoinsClicked() {
		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.SetupNotEnoughCurrencyBuy, false,
		        new string[] {
					"Expedition Cost", expeditionCost.ToString(),
	    	        "Currency Available", MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(),
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount,
				});
		modalNotEnoughFundsDef.modalData.CloseModal();
		MainEngine.PlaySoundForward();
		TeamSetupScene.Instance.OpenStoreModal(StoreTabs.SoftCurrency, "Not Enough Funds - Get More Coins Button");
	}

	/// <summary>
	/// Cancels the not-enough-funds modal after logging the cost, balance and expedition count;
	/// nothing is spent.
	/// </summary>
	private void OnModalBackButtonClicked() {
		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.SetupNotEnoughCurrencyCancel, false,
		        new string[] {
					"Expedition Cost", expeditionCost.ToString(),
	    	        "Currency Available", MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(),
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount
				});
		modalNotEnoughFundsDef.modalData.CloseModal();
	}

	private void OnModalCancelClicked() {
		modalMissingMacGuffinDef.modalData.CloseModal();
	}

	/// <summary>
	/// Price comes from MainEngine.Prices.MacGuffins at tier - 1, so tier 2 reads index 1.
	/// currentCurrency is read before spending, so the second event reports the pre-purchase
	/// balance.
	/// </summary>
	private void OnModalUnlockWithGemsClicked() {
		int priceInGems = MainEngine.Prices.MacGuffins[modalMissingMacGuffinDef.macGuffin.tier-1];
		int currentCurrency = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);
	    if(currentCurrency >= priceInGems) {

			// itemUnlockWithGems was stored when the modal was opened by OnItemTryUnlockWithGems.
			EquipmentData equipmentToUnlock = itemUnlockWithGems.Equipment;
			GlobalFlurryManager.logEventWithParameters("EquipmentUnlockedWithGems-Confirm", false,
				new string[] {
					"Equipment Overview", equipmentToUnlock.heroClass + " - " +
	                              equipmentToUnlock.slotType + " - " +
	                              equipmentToUnlock.tier,
					"Equipment Tier", equipmentToUnlock.tier.ToString(),
					"Missing MacGuffin", modalMissingMacGuffinDef.macGuffin.id.ToString(),
					"Price", priceInGems.ToString(),
					"Current Currency", MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(),
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount
				});
			// Performs the unlock, then redraws the premium balance with a bounce and the buy
			// sound.
			itemUnlockWithGems.UnlockWithGems();
			UpdateCurrencyValues(CurrencyType.Premium);
			modalMissingMacGuffinDef.modalData.CloseModal();

			// Log GlobalFlurry event
			GlobalFlurryManager.logEventWithParameters("Hard Currency Spent", false,
				new string[] {
					"Reason", "Unlock Item",
					"Quantity", priceInGems.ToString(),
					"Currency Pre-Purchase", currentCurrency.ToString(),
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount
				}
			);
		}
		else {
			// Not enough gems: the modal closes and the store opens on the hard currency tab.
			modalMissingMacGuffinDef.modalData.CloseModal();
			MainEngine.PlaySoundForward();
			TeamSetupScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Unlock Item - Not Enough Hard Currency");
		}
	}

	/// <summary>
	/// Posts the named sound event on this object; the null-or-empty guard lets any sound field be
	/// left blank.
	/// </summary>
	protected void PostSoundEvent(string eventName) {
		if (!string.IsNullOrEmpty(eventName)) {
			AkSoundEngine.PostEvent(eventName, gameObject);
		}
	}

	/// <summary>
	/// previousModal is null-checked first. The cheats modal triggers a currency refresh plus a
	/// full RefreshUI, and the store modal refreshes currencies and MacGuffin counts; other modals
	/// change nothing here.
	/// </summary>
	private void OnModalStackChanged(SceneModalState modalState, ModalData previousModal) {
		if(previousModal == null) {
			return;
		}
		
		if(previousModal == cheatsModal) {
			UpdateCurrencyValues(CurrencyType.Count, false);
			RefreshUI();
		}
		else if(previousModal == TeamSetupScene.Instance.StoreModal) {
			UpdateCurrencyValues(CurrencyType.Count, false);
			UpdateMacGuffinCounts();
		}
	}

	/// <summary>
	/// Full rebuild. It recreates all three panel lists and reselects the current class to reload
	/// slots, textures and stats. All three hero costs are computed before UpdateExpeditionCost,
	/// which sums the cached costs.
	/// </summary>
	public void RefreshUI() {

		buttonCheats.gameObject.SetActive(MainEngine.IsDevModeEnabled);

		UpdateCurrencyValues(CurrencyType.Count, false);

		PopulateEquipmentListForHeroClass(HeroClass.Range);
		PopulateEquipmentListForHeroClass(HeroClass.Magic);
		PopulateEquipmentListForHeroClass(HeroClass.Tank);

		SelectHeroClass(selectedHeroClass);

		UpdateHeroCost(HeroClass.Tank);
		UpdateHeroCost(HeroClass.Magic);		
		UpdateHeroCost(HeroClass.Range);

		UpdateStatsLabels();

		UpdateItemCosts(selectedHeroClass);
		UpdateHeroCost(selectedHeroClass);

		UpdateExpeditionCost();

		UpdateEquipedBadges();

		UpdateNewUnlockBadges();

		UpdateRemoveAllButton();
	}
	
	// Touch Handling
	// --------------
	
	protected void Update() {

		// Ticks the sequence and the three timers with the frame delta.
		sequence.Update();
		
		holdTimer.Update(Time.deltaTime);
		tapTimer.Update(Time.deltaTime);
		doubleTapTimer.Update(Time.deltaTime);

		// Cancel the hold when the touch moves too far
		if(selectedUIItem != null) {
			if(Mathf.Abs(selectedUIItem.Touch.position.y-currentTouchStartPosition.y) > touchThreshold) {
				holdTimer.Stop();
			}
		}

		// Escape goes back to the main menu when no modal is open. Otherwise it calls
		// CancelConfirmation on the options modal's controller.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(!TeamSetupScene.Instance.SceneModalState.HasModalOpen) {
				OnButtonBackClicked();
			}
			else {
				TeamSetupScene.Instance.OptionsModal.GetComponent<SystemOptionsModalController>().CancelConfirmation();
			}
		}
	}
	
	// Gameplay
	// --------

	protected void UpdateCurrencyValues(CurrencyType type, bool animated = true) {
		// Animated updates also play the buy sound, so silent refreshes pass animated false.
		if(animated) {
			MainEngine.PlaySoundBuy();
		}
		// Count acts as both. Standard and Count also mirror the soft balance onto the
		// not-enough-funds modal's currency button, and Premium leaves that button alone.
		switch(type) {
			case CurrencyType.Standard:
				if(animated) {
					standardCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), 1.25f, 0.5f);					
				}
				else {
					standardCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
				}
				modalNotEnoughFundsDef.buttonSoftCurrency.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
				break;
			case CurrencyType.Premium:
				if(animated) {
					premiumCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(), 1.25f, 0.5f);
				}
				else {
					premiumCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
				}
				break;
			case CurrencyType.Count:
				if(animated) {
					standardCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), 1.25f, 0.5f);
					premiumCurrencyValue.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(), 1.25f, 0.5f);
				}
				else {
					standardCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
					premiumCurrencyValue.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
				}
				modalNotEnoughFundsDef.buttonSoftCurrency.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
				break;
		}
	}

	public void PopulateEquipmentList() {
		PopulateEquipmentListForHeroClass(selectedHeroClass);
	}

	public void PopulateEquipmentListForHeroClass(HeroClass heroClass) {

		// Clears the data list and destroys the old panels first, so Count-based positions and
		// listIndex restart from zero.
		equipmentLists[(int)heroClass].Clear();
		RemoveAllEquipmentFromList(heroClass);

		// Tiers run from 0 through HighestTier inclusive. Tier 0 gets no title, and each higher
		// tier gets one before its items. With HighestTier 2 the order is tier-0 items, title 1,
		// tier-1 items, title 2, tier-2 items.
		for(int i= 0; i <= MainEngine.Equipments.HighestTier; ++i) {
			if (i > 0) {
				AddListTitle(i, heroClass);
			}
			foreach(EquipmentData equipment in MainEngine.Equipments.GetAllEquipmentForClassInTier(heroClass, i)) {
				AddEquipmentToList(equipment, heroClass);
			}
		}
	}

	protected void AddListTitle(int tier, HeroClass heroClass) {
		// The title reads the localized tier word plus the tier number, and is parented under the
		// class's content root.
		ListTitleData listTitle = Instantiate(listTitlePrefab) as ListTitleData;
		listTitle.title.SetText((LocalizationManager.String("teamsetup_tier") + " " + tier));
		switch (heroClass) {
			case HeroClass.Tank:
				listTitle.transform.parent = equipmentListContentTank.transform;
				break;
			case HeroClass.Magic:
				listTitle.transform.parent = equipmentListContentMagic.transform;
				break;
			case HeroClass.Range:
				listTitle.transform.parent = equipmentListContentRange.transform;
				break;
		}
		// y = VisibleAreaLength/2 - Count*112 - (tier-1)*28.8, where Count is the panels placed so
		// far. With 4 tier-0 panels, the tier 1 title sits at V/2 - 448.
		listTitle.transform.localPosition = new Vector3(
			(5), 
			(scrollList.VisibleAreaLength/2) + (equipmentLists[(int)heroClass].Count * -itemPanelHeight) + ((tier-1) * -1 * listTitleHeight * 0.8f),
			-0.5f
		);

		// Grows the scroll content by the 28.8-unit title height.
		scrollList.ContentLength += (listTitleHeight * 0.8f);
	}

	protected void AddEquipmentToList(EquipmentData equipment, HeroClass heroClass) {

		// Added before positioning, so Count already includes this item.
		equipmentLists[(int)heroClass].Add(equipment);

		bool isUnlocked = MainEngine.PlayerProgress.UnlockedEquipment.Contains(equipment.uid);
		// Unlocked items use equipmentPanelPrefab and the rest use lockedEquipmentPanelPrefab.
		ItemPanelData equipPanel = Instantiate(isUnlocked ? equipmentPanelPrefab : lockedEquipmentPanelPrefab) as ItemPanelData;
		switch (heroClass)
		{
		case HeroClass.Tank:
			equipPanel.transform.parent = equipmentListContentTank.transform;
			break;
		case HeroClass.Magic:
			equipPanel.transform.parent = equipmentListContentMagic.transform;
			break;
		case HeroClass.Range:
			equipPanel.transform.parent = equipmentListContentRange.transform;
			break;
		}

		// Panels that carry SystemUnlockItem get the unlock and unlock-with-gems handlers. Any
		// panel with a tk2dUIItem gets the press and release handlers that drive tap detection.
		SystemUnlockItem unlockItem = equipPanel.GetComponent<SystemUnlockItem>();
		if(unlockItem) {
			unlockItem.OnUnlocked += OnItemUnlocked;
			unlockItem.OnTryUnlockWithGems += OnItemTryUnlockWithGems;
		}
		tk2dUIItem uiItem = equipPanel.GetComponent<tk2dUIItem>();
		if(uiItem != null) {
			uiItem.OnDownUIItem += OnItemDown;
			uiItem.OnReleaseUIItem += OnItemRelease;
		}

		// y = V/2 - Count*112 - tier*28.8. With 4 tier-0 items, the first tier-1 item has Count 5,
		// so y = V/2 - 560 - 28.8 = V/2 - 588.8.
		equipPanel.transform.localPosition = new Vector3(
			0,
			(scrollList.VisibleAreaLength/2) + (equipmentLists[(int)heroClass].Count * -itemPanelHeight) + (equipment.tier * -1 * listTitleHeight * 0.8f),
			-0.1f
		);

		// Zero-based position in the class list; ScrollToPanel uses it to compute the scroll
		// percentage.
		equipPanel.listIndex = equipmentLists[(int)heroClass].Count-1;
		equipPanel.SetEquipmentData(equipment);

		// Each panel adds 112 units. For example, 4 tier-0 items, one title and 3 tier-1 items
		// give 25 + 28.8 + 7*112 = 837.8.
		scrollList.ContentLength += itemPanelHeight;
	}

	/// <summary>
	/// Handles a completed unlock. It reports the first-unlock and full-tier achievements,
	/// refreshes MacGuffin counts, logs analytics and advances the tutorial if the Unlock step is
	/// showing. It then marks gear as unlocked, saves, and refreshes the new-item badges.
	/// </summary>
	private void OnItemUnlocked(ItemPanelData equipPanel) {
		PostSoundEvent(unlockSoundEvent);

		AchievementHelper.ReportProgress(AchievementHelper.FirstUnlock, 1);

		EquipmentData equipment = MainEngine.Equipments.GetEquipement(equipPanel.equipmentUID);
		HeroClass heroClass = equipment.heroClass;
		int tier = equipment.tier;

		if (UnlockedAllTierForClass(tier, heroClass))
		{
			PostUnlockAllAchievement(tier, heroClass);
		}

		// AddEquipmentToList already subscribed this panel's taps; subscribing again made one tap equip twice.

		UpdateMacGuffinCounts();

		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.EquipmentUnlocked, false,
		        new string[] {
					"Equipment Overview", equipment.heroClass + " - " +
	                              equipment.slotType + " - " +
	                              equipment.tier,
					"Equipment Unlocked", equipPanel.equipmentUID.ToString(),
					"Hero Class", equipment.heroClass.ToString(),
					"Slot", equipment.slotType.ToString(),
					"Tier", equipment.tier.ToString(),
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount,
					"Total Unlocked Count", MainEngine.PlayerProgress.UnlockedEquipment.Count.ToString()
				});

		// Only on the first-ever unlock during the Unlock step: hide all unlock arrows and point
		// at unlocked but unequipped gear, switching class when ShowEquipArrows settles on another
		// one.
		if(!MainEngine.PlayerProgress.CompletionState.didUnlockGear && tutorialManager.IsDisplayingTutorialStep("Unlock")) {		
			tutorialManager.CompletedTutorialStep("Unlock");
			ShowUnlockArrows(false, true);
			HeroClass heroClassWithEquip = selectedHeroClass;
			ItemPanelData panelToScrollTo;
			ShowEquipArrows(true, true, ref heroClassWithEquip, out panelToScrollTo);
			if (heroClassWithEquip != selectedHeroClass) {
				SelectHeroClass(heroClassWithEquip);
			}
		}
		// Set and saved on every unlock; it gates the tutorial branches and UpdateRemoveAllButton.
		MainEngine.PlayerProgress.CompletionState.didUnlockGear = true;
		MainEngine.PlayerProgress.Save();
		UpdateNewUnlockBadges();
	}

	/// <summary>
	/// Fills the missing-MacGuffin modal from the panel's UnlockItemData: MacGuffin id, premium
	/// balance and price from Prices.MacGuffins at tier - 1. It remembers the item for
	/// OnModalUnlockWithGemsClicked, logs the attempt and opens the modal.
	/// </summary>
	protected void OnItemTryUnlockWithGems(SystemUnlockItem systemUnlock) {
		modalMissingMacGuffinDef.macGuffin.id = systemUnlock.GetComponent<UnlockItemData>().missingMacGuffinId;
		modalMissingMacGuffinDef.macGuffin.UpdateMacGuffin();
		modalMissingMacGuffinDef.buttonHardCurrency.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
		int priceInGems = MainEngine.Prices.MacGuffins[modalMissingMacGuffinDef.macGuffin.tier-1];
		modalMissingMacGuffinDef.unlockCost.SetText(priceInGems.ToString());
		itemUnlockWithGems = systemUnlock;

		ItemPanelData panel = systemUnlock.GetComponent<ItemPanelData>();
		EquipmentData equipement = MainEngine.Equipments.GetEquipement(panel.equipmentUID);
		GlobalFlurryManager.logEventWithParameters("EquipmentUnlockWithGems-Begin", false,
		    new string[] {
				"Equipment Overview", equipement.heroClass + " - " +
	                          	  	  equipement.slotType + " - " +
		                          	  equipement.tier,
				"Equipment Tier", equipement.tier.ToString(),
				"Missing MacGuffin", modalMissingMacGuffinDef.macGuffin.id.ToString(),
				"Price", priceInGems.ToString(),
				"Current Currency", MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(),
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount
			});
		modalMissingMacGuffinDef.modalData.OpenModal(string.Empty);
	}

	/// <summary>
	/// True when every item for the class in that tier reports IsUnlocked; a tier with no items
	/// also returns true.
	/// </summary>
	protected bool UnlockedAllTierForClass(int tier, HeroClass hero)
	{
		IEnumerable equipments = MainEngine.Equipments.GetAllEquipmentForClassInTier(hero, tier);
		foreach (EquipmentData equipment in equipments)
		{
			if (!equipment.IsUnlocked())
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Maps a class and a tier from 1 to 4 onto its achievement; any other tier, including 0,
	/// reports nothing.
	/// </summary>
	protected void PostUnlockAllAchievement(int tier, HeroClass hero)
	{
		switch (hero)
		{
			case HeroClass.Tank :
				if (tier == 1)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier1Knight, 1);
				}
				else if (tier == 2)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier2Knight, 1);
				}
				else if (tier == 3)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier3Knight, 1);
				}
				else if (tier == 4)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier4Knight, 1);
				}

				break;
			case HeroClass.Range :
				if (tier == 1)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier1Archer, 1);
				}
				else if (tier == 2)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier2Archer, 1);
				}
				else if (tier == 3)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier3Archer, 1);
				}
				else if (tier == 4)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier4Archer, 1);
				}

				break;
			case HeroClass.Magic :
				if (tier == 1)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier1Wizard, 1);
				}
				else if (tier == 2)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier2Wizard, 1);
				}
				else if (tier == 3)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier3Wizard, 1);
				}
				else if (tier == 4)
				{
					AchievementHelper.ReportProgress(AchievementHelper.Tier4Wizard, 1);
				}

				break;

		}
	}

	/// <summary>
	/// Destroys the first panel under the class root, inactive ones included, whose uid matches.
	/// Its tap handlers are removed first and the scroll content shrinks by one panel height; no
	/// match changes nothing.
	/// </summary>
	protected void RemoveEquipmentFromList(EquipmentData equipment, HeroClass heroClass) {
		ItemPanelData [] panels = new ItemPanelData[] {};
		switch (heroClass)
		{
		case HeroClass.Tank:			
			panels = equipmentListContentTank.GetComponentsInChildren<ItemPanelData>(true);
			break;
		case HeroClass.Range:
			panels = equipmentListContentRange.GetComponentsInChildren<ItemPanelData>(true);
			break;
		case HeroClass.Magic:
			panels = equipmentListContentMagic.GetComponentsInChildren<ItemPanelData>(true);
			break;
		}
		foreach(ItemPanelData panel in panels) {
			if(panel.equipmentUID == equipment.uid) {
				tk2dUIItem uiItem = panel.GetComponent<tk2dUIItem>();
				if(uiItem != null) {
					uiItem.OnDownUIItem -= OnItemDown;
					uiItem.OnReleaseUIItem -= OnItemRelease;
				}

				scrollList.ContentLength -= itemPanelHeight;

				Destroy(panel.gameObject);
				return;
			}
		}
	}

	/// <summary>
	/// Destroys every ItemPanelData under the class root, inactive ones included, removing tap
	/// handlers first. It then resets the shared scroll length to a base of 25, which later title
	/// and panel additions grow.
	/// </summary>
	protected void RemoveAllEquipmentFromList(HeroClass heroClass) {
		ItemPanelData [] panels = new ItemPanelData[] {};
		switch (heroClass)
		{
		case HeroClass.Tank:
			panels = equipmentListContentTank.GetComponentsInChildren<ItemPanelData>(true);
			break;
		case HeroClass.Range:
			panels = equipmentListContentRange.GetComponentsInChildren<ItemPanelData>(true);
			break;
		case HeroClass.Magic:
			panels = equipmentListContentMagic.GetComponentsInChildren<ItemPanelData>(true);
			break;
		}
		for(int i = panels.Length-1; i >= 0; --i) {
			tk2dUIItem uiItem = panels[i].GetComponent<tk2dUIItem>();
			if(uiItem != null) {
				uiItem.OnDownUIItem -= OnItemDown;
				uiItem.OnReleaseUIItem -= OnItemRelease;
			}
			Destroy(panels[i].gameObject);
		}
		scrollList.ContentLength = 25;
	}

	/// <summary>
	/// Switches the whole view to a class. It toggles highlights, rigs, names and content roots,
	/// then reloads the class's saved slots and textures and recomputes stats, values, costs and
	/// badges.
	/// </summary>
	protected void SelectHeroClass(HeroClass heroClass) {
		selectedHeroClass = heroClass;

		selectedTank.renderer.enabled = (selectedHeroClass == HeroClass.Tank);
		selectedMagic.renderer.enabled = (selectedHeroClass == HeroClass.Magic);
		selectedRange.renderer.enabled = (selectedHeroClass == HeroClass.Range);

		animationTank.gameObject.SetActive(selectedHeroClass == HeroClass.Tank);
		animationRange.gameObject.SetActive(selectedHeroClass == HeroClass.Range);
		animationMagic.gameObject.SetActive(selectedHeroClass == HeroClass.Magic);

		knightNameText.renderer.enabled = selectedHeroClass == HeroClass.Tank;
		archerNameText.renderer.enabled = selectedHeroClass == HeroClass.Range;
		wizardNameText.renderer.enabled = selectedHeroClass == HeroClass.Magic;

		switch(heroClass) {
			case HeroClass.Tank:
				equipmentListContentTank.SetActive(true);
				// scrollList follows the active root, so scrolling and ScrollToPanel act on the
				// selected class's list.
				scrollList.contentContainer = equipmentListContentTank;
				equipmentListContentMagic.SetActive(false);
				equipmentListContentRange.SetActive(false);
				break;
			case HeroClass.Range:
				equipmentListContentRange.SetActive(true);
				scrollList.contentContainer = equipmentListContentRange;
				equipmentListContentMagic.SetActive(false);
				equipmentListContentTank.SetActive(false);
				break;
			case HeroClass.Magic:
				equipmentListContentMagic.SetActive(true);
				scrollList.contentContainer = equipmentListContentMagic;
				equipmentListContentRange.SetActive(false);
				equipmentListContentTank.SetActive(false);
				break;
		}

		int characterIndex = (int)selectedHeroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];

		// Active items are applied before custom ones, so a custom item's texture is painted last
		// and wins on the character.
		for (int i = 0; i < saveState.activeEquipment.Length; ++i) { 
			UpdateActiveItem(saveState.activeEquipment[i]);
		}

		for (int i = 0; i < saveState.customEquipment.Length; ++i) { 
			UpdateVisualItem(saveState.customEquipment[i]);
		}

		UpdateMacGuffinCounts();
		UpdateStatsLabels();
		UpdateItemPowerValues(selectedHeroClass);
		UpdateItemCosts(selectedHeroClass);
		UpdateHeroCost(selectedHeroClass);
		UpdateEquipedBadges();
	}
	
	// Event Handling
	// --------------

	private void OnButtonShareClicked() {
		
		// All three party rigs are hidden, then only the selected class's rig is shown and posed
		// with its current textures before the image is rendered.
		partyImageSettings.heroKnight.renderer.enabled = false;
		partyImageSettings.heroArcher.renderer.enabled = false;
		partyImageSettings.heroWizard.renderer.enabled = false;
		
		BoneAnimation animation = null;
		switch(selectedHeroClass) {
			case HeroClass.Magic:
				animation = partyImageSettings.heroWizard;
				break;
			case HeroClass.Range:
				animation = partyImageSettings.heroArcher;
				break;
			case HeroClass.Tank:
				animation = partyImageSettings.heroKnight;
				break;
		}
		animation.renderer.enabled = true;
		
		SetAnimationToImagePose(animation, selectedHeroClass);
		
		// A null result from the image service logs a warning and stops; no file is written and no
		// sound plays.
		byte[] data = partyImageSettings.imageService.CreateImage();
		
		if(data == null) {
			Debug.LogWarning("Expected error creating the image to share");
			return;
		}

		// Overwrites hero.png in Unity's temporary cache folder. Any exception from the write is
		// caught and logged as a warning.
		string path = Path.Combine(Application.temporaryCachePath, "hero.png");
		try {
			File.WriteAllBytes(path, data);
		} catch { // Intentionally not explicitly catching exceptions here
			Debug.LogWarning("Unable to write the image to share to disk");
			return;
		}

		// The camera sound plays only after the image was written.
		PostSoundEvent(cameraSoundEvent);
	}

	/// <summary>
	/// Selects Range, clears its hint and plays the switch sound. In the tutorial, a showing
	/// SwitchChar step is completed and leads into HighlightUnlockCharacter, while a showing Unlock
	/// step re-points hints and scroll.
	/// </summary>
	private void OnButtonRangeClicked() {
		SelectHeroClass(HeroClass.Range);
		hintRange.SetActive(false);
		PostSoundEvent(changeCharacterSoundEvent);

		tutoViewedHeroes.Remove(HeroClass.Range);
		if(!MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted) {
			if(tutorialManager.IsDisplayingTutorialStep("SwitchChar")) {
				tutorialManager.CompletedTutorialStep("SwitchChar");
				HighlightUnlockCharacter();
			}
			else if(tutorialManager.IsDisplayingTutorialStep("Unlock")) {
				ScrollToFirstUnlockable();
			}
		}
	}
	
	/// <summary>
	/// Same flow as OnButtonRangeClicked, for Magic.
	/// </summary>
	private void OnButtonMagicClicked() {
		SelectHeroClass(HeroClass.Magic);
		hintMagic.SetActive(false);
		PostSoundEvent(changeCharacterSoundEvent);

		if(!MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted) {
			tutoViewedHeroes.Remove(HeroClass.Magic);
			if(tutorialManager.IsDisplayingTutorialStep("SwitchChar")) {
				tutorialManager.CompletedTutorialStep("SwitchChar");
				HighlightUnlockCharacter();
			}
			else if(tutorialManager.IsDisplayingTutorialStep("Unlock")) {
				ScrollToFirstUnlockable();
			}
		}
	}
	
	/// <summary>
	/// Same flow as OnButtonRangeClicked, for Tank.
	/// </summary>
	private void OnButtonTankClicked() {
		SelectHeroClass(HeroClass.Tank);
		hintTank.SetActive(false);
		PostSoundEvent(changeCharacterSoundEvent);

		if(!MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted) {
			tutoViewedHeroes.Remove(HeroClass.Tank);
			if(tutorialManager.IsDisplayingTutorialStep("SwitchChar")) {
				tutorialManager.CompletedTutorialStep("SwitchChar");
				HighlightUnlockCharacter();	
			}
			else if(tutorialManager.IsDisplayingTutorialStep("Unlock")) {
				ScrollToFirstUnlockable();
			}
		}
	}

	private void OnButtonBackClicked() {
		MainEngine.PlaySoundBack();
		// Leaves for the main menu with no extra scene switch options.
		MainEngine.SwitchToScene(MainEngine.MainMenuSceneData, SceneSwitchOptions.None);
	}
		
	private void OnButtonStoreClicked() {
		MainEngine.PlaySoundForward();
		TeamSetupScene.Instance.OpenStoreModal(StoreTabs.Specials, "Store Button");
	}

	private void OnButtonHardCurrencyClicked() {
		MainEngine.PlaySoundForward();
		TeamSetupScene.Instance.OpenStoreModal(StoreTabs.HardCurrency, "Hard Currency Button");
	}

	private void OnButtonSoftCurrencyClicked() {
		MainEngine.PlaySoundForward();
		TeamSetupScene.Instance.OpenStoreModal(StoreTabs.SoftCurrency, "Soft Currency Button");
	}

	private void OnButtonOptionsClicked() {
		MainEngine.PlaySoundForward();
		TeamSetupScene.Instance.OptionsModal.OpenModal(string.Empty);
	}

	private void OnButtonCheatsClicked() {
		cheatsModal.OpenModal(string.Empty);
	}

	private void OnButtonStartExpeditionClicked() {

		// Balance read before spending, used in the failure and spend analytics.
		int beforeExpeditionCurrency = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);

		// A failed spend opens the not-enough-funds modal with a bouncing cost and returns before
		// any state changes.
		if(!MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Standard, expeditionCost)) {

			GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.SetupNotEnoughCurrencyMessage, false,
		        new string[] {
					"Expedition Cost", expeditionCost.ToString(),
	    	        "Currency Available", beforeExpeditionCurrency.ToString(),
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount
				});

			modalNotEnoughFundsDef.modalData.OpenModal(string.Empty);
			modalNotEnoughFundsDef.expeditionCost.SetTextWithBounce(expeditionCost.ToString(), 1.5f, 0.3f);
			return;
		}
		// Spending succeeded. The tutorial's Begin step is closed if still running, and the
		// tutorial is marked complete whatever its state.
		if(!MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted) {
			tutorialManager.CompletedTutorialStep("Begin");
		}
		MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted = true;
		MainEngine.PlayerProgress.ExpeditionState.expeditionCost = expeditionCost;

		// Indexes slots 0 through 3 directly, so each hero's activeEquipment must hold four
		// non-null entries at this point.
		EquipmentData[] tankEquipment = MainEngine.PlayerProgress.TankState.activeEquipment;
		int tankCost = tankEquipment[0].goldCost + tankEquipment[1].goldCost + tankEquipment[2].goldCost + tankEquipment[3].goldCost;
		EquipmentData[] rangeEquipment = MainEngine.PlayerProgress.RangeState.activeEquipment;
		int rangeCost = rangeEquipment[0].goldCost + rangeEquipment[1].goldCost + rangeEquipment[2].goldCost + rangeEquipment[3].goldCost;
		EquipmentData[] magicEquipment = MainEngine.PlayerProgress.MagicState.activeEquipment;
		int magicCost = magicEquipment[0].goldCost + magicEquipment[1].goldCost + magicEquipment[2].goldCost + magicEquipment[3].goldCost;
		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.TotalEquipmentCost, false,
		   	new string[] {
				"Cost", (tankCost + rangeCost + magicCost).ToString(),
				"Cost Knight", tankCost.ToString(),
				"Cost Archer", rangeCost.ToString(),
				"Cost Wizard", magicCost.ToString(),
			    "Currency Available", beforeExpeditionCurrency.ToString(),
				"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount
			});

		// The soft-currency-spent event is skipped for a free expedition.
		if(expeditionCost > 0) {
			GlobalFlurryManager.logEventWithParameters("Soft Currency Spent", false,
				new string[] {
					"Reason", "Expedition Cost",
					"Quantity", expeditionCost.ToString(),
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount,
					"Currency Pre-Purchase", beforeExpeditionCurrency.ToString()
				}
			);
		}

		// The spending achievement counts once when this expedition's cost reaches
		// AchievementHelper's target.
		if (expeditionCost >= AchievementHelper.TargetAchievementExpeditionCost)
		{
			AchievementHelper.ReportProgress(AchievementHelper.SpendExpedition, 1);
		}

		StartExpeditionSequence();
	}

	/// <summary>
	/// A paid launch animates the soft balance, disables the start button's collider so a second
	/// press cannot fire during the one-second delay, then starts. A free launch plays the forward
	/// sound and starts at once.
	/// </summary>
	private void StartExpeditionSequence() {
		if(expeditionCost > 0) {
			UpdateCurrencyValues(CurrencyType.Standard);
			buttonStartExpedition.collider.enabled = false;
			sequence.AddAction(Actions.Delay(1f).Then(Actions.UpdateOnce(() => { StartAppropriateExpedition(); } )));
		}
		else {
			MainEngine.PlaySoundForward();
			StartAppropriateExpedition();
		}
	}

	/// <summary>
	/// Before the game tutorial is completed, main menu music stops and a "tutorial" expedition
	/// goes straight to the game scene. Otherwise a "main" expedition records a new list copied
	/// from the currently unlockable equipment and opens the preparation scene.
	/// </summary>
	protected void StartAppropriateExpedition() {
		if(!MainEngine.PlayerProgress.CompletionState.isTutorialCompleted) {
			MainEngine.StopMusic("Stop_Main_Menu");
			MainEngine.PlayerProgress.StartNewExpedition("tutorial", false);
			MainEngine.SwitchToScene(MainEngine.GameSceneData, SceneSwitchOptions.UnloadOtherScenes);
		} else {
			MainEngine.PlayerProgress.StartNewExpedition("main", false);
			MainEngine.PlayerProgress.ExpeditionState.unlockableOnStart = new List<EquipmentData>(MainEngine.Equipments.GetAllUnlockableEquipment()); 
			MainEngine.SwitchToScene(MainEngine.GamePreparationSceneData, SceneSwitchOptions.UnloadOtherScenes);
		}

	}

	/// <summary>
	/// Resets every hero to basic gear. For each save state it clears the old item's equipped badge
	/// and stores the basic item for the class and slot, updating visuals only for the selected
	/// class. It recomputes that hero's cost, then refreshes the selected class's views and the
	/// expedition total.
	/// </summary>
	private void OnButtonRemoveAllClicked() {

		PostSoundEvent(removeAllSoundEvent);

		for(int i = 0; i < MainEngine.PlayerProgress.CharacterSaveStates.Length; ++i) {

			CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[i];

			for(int j = 0; j < saveState.activeEquipment.Length; ++j) {
				if (saveState.activeEquipment[j] != null)
				{
					// FindItemPanel searches only the selected class's list, so badges are cleared
					// here only for items in that list; UpdateEquipedBadges below redraws them
					// anyway.
					ItemPanelData panel = FindItemPanel(saveState.activeEquipment[j].uid);

					if(panel != null) {
						panel.ShowEquippedBadge(false);
					}
				}

				// Casts i to HeroClass and j to EquipmentSlot, so CharacterSaveStates must be
				// ordered by class and activeEquipment by slot.
				saveState.activeEquipment[j] = MainEngine.Equipments.GetBasicGearForClassAndSlot((HeroClass)i, (EquipmentSlot)j);

				if(selectedHeroClass == (HeroClass)i) {
					UpdateActiveItem(saveState.activeEquipment[j]);
				}
			}

			UpdateHeroCost((HeroClass)i);
		}

		UpdateItemCosts(selectedHeroClass);
		UpdateItemPowerValues(selectedHeroClass);
		UpdateStatsLabels(true);
		UpdateExpeditionCost();
		UpdateEquipedBadges();
		UpdateRemoveAllButton();
	}
	
	protected void OnButtonHeadSlotClicked() {
		OnSlotClicked(EquipmentSlot.Head);
	}
	
	protected void OnButtonBodySlotClicked() {
		OnSlotClicked(EquipmentSlot.Body);
	}

	protected void OnButtonOffHandSlotClicked() {
		OnSlotClicked(EquipmentSlot.OffHand);
	}

	protected void OnButtonMainHandSlotClicked() {
		OnSlotClicked(EquipmentSlot.MainHand);
	}
	
	/// <summary>
	/// Scrolls the list to the panel of the item equipped in that slot. When no panel matches,
	/// ScrollToPanel returns without scrolling.
	/// </summary>
	protected void OnSlotClicked(EquipmentSlot slot) {
		EquipmentData equipement = MainEngine.PlayerProgress.CharacterSaveStates[(int)selectedHeroClass].activeEquipment[(int)slot];
		ItemPanelData panel = FindItemPanel(equipement.uid);
		ScrollToPanel(panel);
	}

	protected void ScrollToPanel(ItemPanelData panel) {
		if(panel == null) {
			return;
		}

		EquipmentData equipment = MainEngine.Equipments.GetEquipement(panel.equipmentUID);

		// The panel's offset is listIndex*112 plus tier*28.8 for the titles above it, divided by
		// the scrollable range. Example: listIndex 2, tier 0, ContentLength 1200 and
		// VisibleAreaLength 700 give 224 / 500 = 0.448.
		float percent = (panel.listIndex * itemPanelHeight + equipment.tier * listTitleHeight * 0.8f) / (scrollList.ContentLength - scrollList.VisibleAreaLength);
		scrollList.ScrollTo(percent);
	}

	/// <summary>
	/// Starts a possible tap: it remembers the item and press position and restarts the hold and
	/// tap timers.
	/// </summary>
	private void OnItemDown(tk2dUIItem uiItem) {

		holdTimerExpired = false;
		selectedUIItem = uiItem;

		currentTouchStartPosition = uiItem.Touch.position;

		holdTimer.Start();
		tapTimer.Start();
		// The double-tap timer is started only when idle, so a second press inside its window does
		// not restart it.
		if(!doubleTapTimer.IsActive) {
			doubleTapTimer.Start();
		}
	}
	
	private void OnItemRelease(tk2dUIItem uiItem) {
		// Releasing always stops the hold timer.
		holdTimer.Stop();

		if(holdTimerExpired) {
			return;
		}
		
		// A tap needs vertical drift within touchThreshold and a tap timer that still has time
		// left. With a threshold of 10, a release 12 units from the press is treated as a scroll
		// and nothing is equipped.
		if(Mathf.Abs(uiItem.Touch.position.y-currentTouchStartPosition.y) <= touchThreshold && tapTimer.RemainingTime > 0) {
			OnUIItemTapped(uiItem);
		}
		
		lastTouchPosition = uiItem.Touch.position;
	}

	/// <summary>
	/// Each accepted single tap goes straight to the double-tap handler, so one tap equips.
	/// </summary>
	private void OnUIItemTapped(tk2dUIItem uiItem) {
		OnUIItemDoubleTapped(uiItem);
	}
	
	/// <summary>
	/// Resets the double-tap state; only unlocked panels go on to OnItemSelected, and taps on
	/// locked panels are ignored.
	/// </summary>
	private void OnUIItemDoubleTapped(tk2dUIItem uiItem) {
		tapCount = 0;
		doubleTapTimer.Stop();

		ItemPanelData panel = uiItem.GetComponent<ItemPanelData>();
		if(panel != null) {
			if (panel.isUnlocked)
			{
				OnItemSelected(panel.equipmentUID);
			}
		}
	}
	
	private void OnHoldTimerExpired(Timer timer) {}
	
	private void OnDoubleTapTimerExpired(Timer timer) {
		tapCount = 0;
	}
	
	private void OnVisualItemSelected(int id) {
		EquipmentData equipment = MainEngine.Equipments.GetEquipement(id);
		int characterIndex = (int)selectedHeroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];
		if(equipment != null) {
			int index = (int)equipment.slotType;
			if(equipment == saveState.activeEquipment[index]) {
				return;
			}

			PostSoundEvent(equipSoundEvent);
			if(tutorialManager.IsDisplayingTutorialStep("Visual")) {
				tutorialManager.CompletedTutorialStep("Visual");
				ShowEquipArrows(false, false);
			}

			if(saveState.customEquipment[index] != null) {
				ItemPanelData oldPanelToClearCustomBadge = FindItemPanel(saveState.customEquipment[index].uid);
				if(oldPanelToClearCustomBadge != null) {
					oldPanelToClearCustomBadge.ShowCustomBadge(false);
				}
			}

			if(saveState.customEquipment[index] == equipment) {
				saveState.customEquipment[index] = null;
				equipment = null;

				SwapTexture(saveState.activeEquipment[index]);
			}
		}
		UpdateVisualItem(equipment);
	}
	
	private void UpdateVisualItem(int id) {
		EquipmentData equipment = MainEngine.Equipments.GetEquipement(id);
		UpdateVisualItem(equipment);
	}
	
	/// <summary>
	/// A non-null item is stored as the custom look for its slot, badged and painted onto the rig.
	/// The four custom slot markers are then redrawn from the save state; a null item only redraws
	/// the markers.
	/// </summary>
	private void UpdateVisualItem(EquipmentData equipment) {
		int characterIndex = (int)selectedHeroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];
		if(equipment != null) {
			int index = (int)equipment.slotType;
			saveState.customEquipment[index] = equipment;
			ItemPanelData panel = FindItemPanel(equipment.uid);
			if(panel != null) {
				panel.ShowCustomBadge(true);
			}
			
			SwapTexture(equipment);
		}
		
		switch(selectedHeroClass) {
			case HeroClass.Tank:
			case HeroClass.Range:
			case HeroClass.Magic:
				customBodySlotIcon.renderer.enabled = (saveState.customEquipment[(int)EquipmentSlot.Body] != null);
				customHeadSlotIcon.renderer.enabled = (saveState.customEquipment[(int)EquipmentSlot.Head] != null);
				customMainHandSlotIcon.renderer.enabled = (saveState.customEquipment[(int)EquipmentSlot.MainHand] != null);
				customOffHandSlotIcon.renderer.enabled = (saveState.customEquipment[(int)EquipmentSlot.OffHand] != null);
				break;
		}
	}
	
	/// <summary>
	/// Equips the tapped item for the selected class. It is ignored while the SwitchChar tutorial
	/// step is showing, so the player must switch class first.
	/// </summary>
	private void OnItemSelected(int id) {

		if(tutorialManager.IsDisplayingTutorialStep("SwitchChar")) {
			return;
		}
		
		EquipmentData equipment = MainEngine.Equipments.GetEquipement(id);
		int charIndex = (int)selectedHeroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[charIndex];

		// UpdateActiveItem returns at once for a null item, so the refresh calls below still run
		// without changing the slot.
		UpdateActiveItem(equipment);

		if(equipment != null) {

			PostSoundEvent(equipSoundEvent);
			
			// Equipping completes the Equip tutorial step and hides every equip arrow.
			if(tutorialManager.IsDisplayingTutorialStep("Equip")) {
				tutorialManager.CompletedTutorialStep("Equip");
				ShowEquipArrows(false, false);
			}
			
			// Pulses the slot icon. Slot achievements count only for items above tier 0.
			switch(equipment.slotType) {
				case EquipmentSlot.Head:
					headSlotIcon.GetComponent<SpriteScaleTween>().StartTween();
					if(equipment.tier > 0)
						AchievementHelper.ReportProgress(AchievementHelper.EquipHead, 1);
					break;
				case EquipmentSlot.Body:
					bodySlotIcon.GetComponent<SpriteScaleTween>().StartTween();
					if(equipment.tier > 0)
						AchievementHelper.ReportProgress(AchievementHelper.EquipBody, 1);
					break;
				case EquipmentSlot.MainHand:
					mainHandSlotIcon.GetComponent<SpriteScaleTween>().StartTween();
					if(equipment.tier > 0)
						AchievementHelper.ReportProgress(AchievementHelper.EquipMainHand, 1);
					break;
				case EquipmentSlot.OffHand:
					offHandSlotIcon.GetComponent<SpriteScaleTween>().StartTween();
					if(equipment.tier > 0)
						AchievementHelper.ReportProgress(AchievementHelper.EquipOffHand, 1);
					break;
			}
		}

		// Refreshes stats with a bounce, plus values, costs, the expedition total, badges and the
		// remove-all button.
		UpdateStatsLabels(true);
		UpdateItemPowerValues(selectedHeroClass);
		UpdateItemCosts(selectedHeroClass);
		UpdateHeroCost(selectedHeroClass);
		UpdateExpeditionCost();
		UpdateEquipedBadges();
		UpdateRemoveAllButton();
	}
	
	private void OnHeroNameChange(tk2dUITextInput textInput) {
		int heroClass = (int)selectedHeroClass;
		MainEngine.PlayerProgress.CharacterSaveStates[heroClass].name = textInput.Text;
	}
	
	private void UpdateActiveItem(int id) {
		EquipmentData equipment = MainEngine.Equipments.GetEquipement(id);
		UpdateActiveItem(equipment);
	}
	
	/// <summary>
	/// Puts an item into its slot for the selected class. A null item is ignored.
	/// </summary>
	private void UpdateActiveItem(EquipmentData equipment) {

		if(equipment == null) {
			return;
		}

		int characterIndex = (int)selectedHeroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];
		int slotIndex = (int)equipment.slotType;
		EquipmentData oldEquipment = saveState.activeEquipment[slotIndex];
		// The outgoing item loses its equipped badge and gets its custom badge back if it is also
		// that slot's custom look.
		if (oldEquipment != null) {
			ItemPanelData panel = FindItemPanel(saveState.activeEquipment[slotIndex].uid);
			if(panel != null) {
				panel.ShowEquippedBadge(false);
				if (saveState.customEquipment[slotIndex] == oldEquipment) {
					panel.ShowCustomBadge(true);
				}
			}
		}
		
		switch(equipment.slotType) {
			case EquipmentSlot.Body:
				bodySlotIcon.spriteId = bodySlotIcon.GetSpriteIdByName(equipment.iconSpriteName);
				break;
			case EquipmentSlot.Head:
				headSlotIcon.spriteId = headSlotIcon.GetSpriteIdByName(equipment.iconSpriteName);
				break;
			case EquipmentSlot.MainHand:
				mainHandSlotIcon.spriteId = mainHandSlotIcon.GetSpriteIdByName(equipment.iconSpriteName);
				break;
			case EquipmentSlot.OffHand:
				offHandSlotIcon.spriteId = offHandSlotIcon.GetSpriteIdByName(equipment.iconSpriteName);
				break;
		}
		
		// The item is stored, then its panel is badged.
		saveState.activeEquipment[slotIndex] = equipment;
		ItemPanelData slottedPanel = FindItemPanel(equipment.uid);
		if(slottedPanel != null) {
			slottedPanel.ShowEquippedBadge(true);
		}
		// The rig texture changes only when the slot has no custom look, so a chosen custom
		// appearance stays on the character.
		if(saveState.customEquipment[slotIndex] == null) {
			SwapTexture(equipment);
		}
	}
	
	/// <summary>
	/// CalculateStats runs first so the labels read current values for the selected class.
	/// </summary>
	private void UpdateStatsLabels(bool withBounce = false) {
		int characterIndex = (int)selectedHeroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];
		saveState.CalculateStats();

		// Bounced labels grow to 1.5 times their size and back over 0.3 s.
		float bounceScale = 1.5f;
		float duration = 0.3f;
		if(withBounce == true) {
			textAttackValue.SetTextWithBounce(saveState.attack.ToString(), bounceScale, duration);
			textDefenseValue.SetTextWithBounce(saveState.defense.ToString(), bounceScale, duration);
			textHealthValue.SetTextWithBounce(saveState.maxHealth.ToString(), bounceScale, duration);
		}
		else {
			textAttackValue.SetText(saveState.attack.ToString());
			textDefenseValue.SetText(saveState.defense.ToString());
			textHealthValue.SetText(saveState.maxHealth.ToString());
		}

		// All three class-specific rows are hidden, then the one for the selected class is shown
		// and filled.
		critStatsValue.Hide();
		blockStatsValue.Hide();
		magicStatsValue.Hide();

		switch (selectedHeroClass) {
		case HeroClass.Tank: 
			blockStatsValue.Show();
			if(withBounce == true) {
				textBlockValue.SetTextWithBounce(saveState.blockChance.ToString(), bounceScale, duration);	
			}
			else {
				textBlockValue.SetText(saveState.blockChance.ToString());
			}
			break;
		case HeroClass.Range:
			critStatsValue.Show();
			if(withBounce == true) {
				textCritValue.SetTextWithBounce(saveState.criticalFactor.ToString(), bounceScale, duration);
			}
			else {
				textCritValue.SetText(saveState.criticalFactor.ToString());
			}
			break;
		case HeroClass.Magic:
			magicStatsValue.Show();
			if(withBounce == true) {
				textMagicValue.SetTextWithBounce(saveState.magicPower.ToString(), bounceScale, duration);
			}
			else {
				textMagicValue.SetText(saveState.magicPower.ToString());
			}
			break;
		default: break;
		}
	}
	
	/// <summary>
	/// Writes each slot's boost value for the given class, or "0" for an empty slot.
	/// </summary>
	private void UpdateItemPowerValues(HeroClass heroClass) {
		int characterIndex = (int)heroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];

		EquipmentData head = saveState.activeEquipment[(int)EquipmentSlot.Head];
		EquipmentData body = saveState.activeEquipment[(int)EquipmentSlot.Body];
		EquipmentData main = saveState.activeEquipment[(int)EquipmentSlot.MainHand];
		EquipmentData off = saveState.activeEquipment[(int)EquipmentSlot.OffHand];

		// The "+#;-#;0" format signs nonzero values: 5 shows "+5", -3 shows "-3" and 0 shows "0".
		headSlotValue.text = head != null ? head.GetBoostValue(EquipmentBoostType.Health).ToString("+#;-#;0") : "0";
		headSlotValue.Commit();
		
		bodySlotValue.text = body != null ? body.GetBoostValue(EquipmentBoostType.DefensePower).ToString("+#;-#;0") : "0";
		bodySlotValue.Commit();
		
		mainHandSlotValue.text = main != null ? main.GetBoostValue(EquipmentBoostType.AttackPower).ToString("+#;-#;0") : "0";
		mainHandSlotValue.Commit();
		
		// The off-hand boost depends on class: BlockChance for Tank, MagicPower for Magic,
		// CriticalFactor for Range.
		if (off != null)
		{
			switch (heroClass)
			{
				case HeroClass.Tank:
					offHandSlotValue.text = off.GetBoostValue(EquipmentBoostType.BlockChance).ToString("+#;-#;0");
					offHandSlotValue.Commit();
					break;

				case HeroClass.Magic:
					offHandSlotValue.text = off.GetBoostValue(EquipmentBoostType.MagicPower).ToString("+#;-#;0");
					offHandSlotValue.Commit();
					break;

				case HeroClass.Range:
					offHandSlotValue.text = off.GetBoostValue(EquipmentBoostType.CriticalFactor).ToString("+#;-#;0");
					offHandSlotValue.Commit();
					break;
			}
		}
		else
		{
			offHandSlotValue.text = "0";
			offHandSlotValue.Commit();
		}
	}
	
	/// <summary>
	/// Shows each slot's goldCost for the given class; an empty slot shows "0".
	/// </summary>
	private void UpdateItemCosts(HeroClass heroClass) {

		int characterIndex = (int)heroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];
		
		EquipmentData head = saveState.activeEquipment[(int)EquipmentSlot.Head];
		EquipmentData body = saveState.activeEquipment[(int)EquipmentSlot.Body];
		EquipmentData main = saveState.activeEquipment[(int)EquipmentSlot.MainHand];
		EquipmentData off = saveState.activeEquipment[(int)EquipmentSlot.OffHand];
		
		headSlotCost.text = head != null ? head.goldCost.ToString() : "0";
		headSlotCost.Commit();
		
		bodySlotCost.text = body != null ? body.goldCost.ToString() : "0";
		bodySlotCost.Commit();
		
		mainHandSlotCost.text = main != null ? main.goldCost.ToString() : "0";
		mainHandSlotCost.Commit();
				
		offHandSlotCost.text = off != null ? off.goldCost.ToString() : "0";
		offHandSlotCost.Commit();
	}
	
	/// <summary>
	/// Recomputes costs for one class from its non-null equipped items and writes the class's
	/// label. For example, items costing 0, 50, 120 and 30 give 200.
	/// </summary>
	private void UpdateHeroCost(HeroClass heroClass) {
		int characterIndex = (int)heroClass;
		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[characterIndex];
		costs[characterIndex] = 0;
		for (int i = 0; i < saveState.activeEquipment.Length; ++i) {
			if (saveState.activeEquipment[i] != null) {
				costs[characterIndex] += saveState.activeEquipment[i].goldCost;
			}
		}
		
		switch(heroClass) {
			case HeroClass.Tank:
				tankCost.text = costs[characterIndex].ToString();
				tankCost.Commit();
				break;
			case HeroClass.Magic:
				magicCost.text = costs[characterIndex].ToString();
				magicCost.Commit();
				break;
			case HeroClass.Range:
				rangeCost.text = costs[characterIndex].ToString();
				rangeCost.Commit();
				break;
		}
	}

	/// <summary>
	/// Sums all four cached costs. The label is red when the total exceeds the standard balance,
	/// otherwise white.
	/// </summary>
	private void UpdateExpeditionCost() {
		expeditionCost = 0;
		for(int i = 0; i < costs.Length; ++i) {
			expeditionCost += costs[i];
		}
		
		Color color = expeditionCost > MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard) ? Color.red : Color.white;
		string cost = expeditionCost.ToString();
		
		expeditionCostButtonText.color = color;
		expeditionCostButtonText.SetTextWithBounce(cost, 1.5f, 0.3f);
		int length = cost.Length;
		// Text shifts right 6 units per character: "1500" sits at x = -14 + 24 = 10, and "0" at x
		// = -8. The disabled label and the modal's label use the same offset.
		expeditionCostButtonText.transform.SetLocalPosition2D(new Vector2(-14 + length * 6, -15));

		expeditionCostButtonDisabledText.color = color;
		expeditionCostButtonDisabledText.SetTextWithBounce(cost, 1.5f, 0.3f);
		expeditionCostButtonDisabledText.transform.SetLocalPosition2D(new Vector2(-14 + length * 6, -15));

		modalNotEnoughFundsDef.expeditionCost.SetText(expeditionCost.ToString());
		modalNotEnoughFundsDef.expeditionCost.transform.SetLocalPosition2D(new Vector2(-14 + length * 6, -15));
	}

	/// <summary>
	/// Clears the equipped badge on every panel of the selected class, then badges the panel of
	/// each equipped item. This reads uid from each slot directly, so every slot must hold an item.
	/// </summary>
	private void UpdateEquipedBadges() {

		ItemPanelData[] panels = new ItemPanelData[] {};
		switch (selectedHeroClass)
		{
			case HeroClass.Tank:
				panels = equipmentListContentTank.GetComponentsInChildren<ItemPanelData>(true);
				break;
			case HeroClass.Range:
				panels = equipmentListContentRange.GetComponentsInChildren<ItemPanelData>(true);
				break;
			case HeroClass.Magic:
				panels = equipmentListContentMagic.GetComponentsInChildren<ItemPanelData>(true);
				break;
		}

		for(int i = 0; i < panels.Length; ++i) { 
			panels[i].ShowEquippedBadge(false);
		}

		EquipmentData[] heroEquip = MainEngine.PlayerProgress.CharacterSaveStates[(int)selectedHeroClass].activeEquipment;
		for(int i = 0; i < heroEquip.Length; ++i) { 
			ItemPanelData panel = FindItemPanel(heroEquip[i].uid);
			if(panel != null) {
				panel.ShowEquippedBadge(true);
			}
		}
	}

	/// <summary>
	/// Paints one item's texture onto the rig of the selected class.
	/// </summary>
	private void SwapTexture(EquipmentData equipment) {
		switch(selectedHeroClass) {
			case HeroClass.Tank:
				equipment.ApplyTextureOnCharacter(animationTank);
				break;
			case HeroClass.Range:
				equipment.ApplyTextureOnCharacter(animationRange);
				break;
			case HeroClass.Magic:
				equipment.ApplyTextureOnCharacter(animationMagic);
				break;
		}
	}

	/// <summary>
	/// Applies the class's textures, advances one frame so they take effect, then stops the
	/// animation, leaving the rig still for the share image.
	/// </summary>
	private void SetAnimationToImagePose(BoneAnimation animation, HeroClass heroClass) {
		
		SyncCharacterTextures(animation, heroClass);
		animation.FrameUpdate();
		animation.Stop();
	}

	/// <summary>
	/// For each of the four slots, prefers the custom look over the active item and paints
	/// whichever is non-null; a null rig or save state returns early.
	/// </summary>
	private void SyncCharacterTextures(BoneAnimation animation, HeroClass heroClass) {

		CharacterSaveState saveState = MainEngine.PlayerProgress.CharacterSaveStates[(int)heroClass];

		if(animation == null || saveState == null) {
			return;
		}
		
		for(int i=0; i<4; ++i) {
			EquipmentData equipment = saveState.customEquipment[i] != null ? saveState.customEquipment[i] : saveState.activeEquipment[i];
			if(equipment != null) {
				equipment.ApplyTextureOnCharacter(animation);
			}
		}
	}

	private ItemPanelData FindItemPanel(int id) {
		return FindItemPanel(id, selectedHeroClass);
	}

	/// <summary>
	/// Linear scan of the class's panels, inactive ones included, returning the first uid match or
	/// null.
	/// </summary>
	private ItemPanelData FindItemPanel(int id, HeroClass heroClass) {
		ItemPanelData[] panels = new ItemPanelData[] {};
		switch (heroClass)
		{
		case HeroClass.Tank:
			panels = equipmentListContentTank.GetComponentsInChildren<ItemPanelData>(true);
			break;
		case HeroClass.Range:
			panels = equipmentListContentRange.GetComponentsInChildren<ItemPanelData>(true);
			break;
		case HeroClass.Magic:
			panels = equipmentListContentMagic.GetComponentsInChildren<ItemPanelData>(true);
			break;
		}

		for(int i = 0; i < panels.Length; ++i) { 
			if(panels[i].equipmentUID == id) {
				return panels[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Starts disabled. It stays disabled until gear has been unlocked, then is enabled as soon as
	/// any hero's slot holds an item above tier 0.
	/// </summary>
	protected void UpdateRemoveAllButton() {
		buttonRemoveAll.gameObject.SetActive(false);
		buttonRemoveAllDisabled.gameObject.SetActive(true);

		if(!MainEngine.PlayerProgress.CompletionState.didUnlockGear) {
			return;
		}

		foreach(CharacterSaveState characterSaveState in MainEngine.PlayerProgress.CharacterSaveStates) {
			foreach(EquipmentData equipment in characterSaveState.activeEquipment) {
				if(equipment.tier > 0) {
					buttonRemoveAll.gameObject.SetActive(true);
					buttonRemoveAllDisabled.gameObject.SetActive(false);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the unlock info of the selected class's items, then the MacGuffin counters of all
	/// three classes.
	/// </summary>
	private void UpdateMacGuffinCounts() {
		UnlockItemData[] unlockItems = null;
		switch (selectedHeroClass)
		{
		case HeroClass.Tank:
			unlockItems = equipmentListContentTank.GetComponentsInChildren<UnlockItemData>(true);
			break;
		case HeroClass.Range:
			unlockItems = equipmentListContentRange.GetComponentsInChildren<UnlockItemData>(true);
			break;
		case HeroClass.Magic:
			unlockItems = equipmentListContentMagic.GetComponentsInChildren<UnlockItemData>(true);
			break;
		}

		foreach(UnlockItemData unlock in unlockItems) {
			unlock.UpdateUnlockInfo();
		}

		UpdateTankMacGuffinCounts();
		UpdateRangeMacGuffinCounts();
		UpdateMagicMacGuffinCounts();
	}

	private void UpdateTankMacGuffinCounts() {
		// Golden fonts mark counts that can be spent. Tier 4 unlockable marks all three counters,
		// tier 3 or 2 marks the lower two, tier 1 marks the first only, and otherwise none.
		if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Tank, 4)) {
			tankTier3MacGuffinCount.SetFont(goldenCountFont);
			tankTier2MacGuffinCount.SetFont(goldenCountFont);
			tankTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Tank, 3) || 
			    MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Tank, 2)) {
			tankTier3MacGuffinCount.SetFont(regularCountFont);
			tankTier2MacGuffinCount.SetFont(goldenCountFont);
			tankTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Tank, 1)) {
			tankTier3MacGuffinCount.SetFont(regularCountFont);
			tankTier2MacGuffinCount.SetFont(regularCountFont);
			tankTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else {
			tankTier3MacGuffinCount.SetFont(regularCountFont);
			tankTier2MacGuffinCount.SetFont(regularCountFont);
			tankTier1MacGuffinCount.SetFont(regularCountFont);
		}

		// Reads the counts stored under ids 100, 200 and 300 into the first, second and third
		// counters. TryGetValue leaves count at 0 for an absent id.
		int count = 0;
		int macGuffinId = 100;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		tankTier1MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
		macGuffinId = 200;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		tankTier2MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
		macGuffinId = 300;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		tankTier3MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
	}

	private void UpdateRangeMacGuffinCounts() {
		// Same font rule as the Tank counters, for Range.
		if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Range, 4)) {
			rangeTier3MacGuffinCount.SetFont(goldenCountFont);
			rangeTier2MacGuffinCount.SetFont(goldenCountFont);
			rangeTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Range, 3) || 
			MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Range, 2)) {
			rangeTier3MacGuffinCount.SetFont(regularCountFont);
			rangeTier2MacGuffinCount.SetFont(goldenCountFont);
			rangeTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Range, 1)) {
			rangeTier3MacGuffinCount.SetFont(regularCountFont);
			rangeTier2MacGuffinCount.SetFont(regularCountFont);
			rangeTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else {
			rangeTier3MacGuffinCount.SetFont(regularCountFont);
			rangeTier2MacGuffinCount.SetFont(regularCountFont);
			rangeTier1MacGuffinCount.SetFont(regularCountFont);
		}

		int count = 0;
		// Counts come from ids 101, 201 and 301, with 0 for an absent id.
		int macGuffinId = 101;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		rangeTier1MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
		macGuffinId = 201;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		rangeTier2MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
		macGuffinId = 301;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		rangeTier3MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
	}

	private void UpdateMagicMacGuffinCounts() {
		// Same font rule as the Tank counters, for Magic.
		if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Magic, 4)) {
			magicTier3MacGuffinCount.SetFont(goldenCountFont);
			magicTier2MacGuffinCount.SetFont(goldenCountFont);
			magicTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Magic, 3) || 
			MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Magic, 2)) {
			magicTier3MacGuffinCount.SetFont(regularCountFont);
			magicTier2MacGuffinCount.SetFont(goldenCountFont);
			magicTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else if(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Magic, 1)) {
			magicTier3MacGuffinCount.SetFont(regularCountFont);
			magicTier2MacGuffinCount.SetFont(regularCountFont);
			magicTier1MacGuffinCount.SetFont(goldenCountFont);
		}
		else {
			magicTier3MacGuffinCount.SetFont(regularCountFont);
			magicTier2MacGuffinCount.SetFont(regularCountFont);
			magicTier1MacGuffinCount.SetFont(regularCountFont);
		}

		int count = 0;
		// Counts come from ids 102, 202 and 302, with 0 for an absent id.
		int macGuffinId = 102;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		magicTier1MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
		macGuffinId = 202;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		magicTier2MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
		macGuffinId = 302;
		MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out count);
		magicTier3MacGuffinCount.SetTextWithBounce(count.ToString(), 1.25f, 0.5f);
	}

	/// <summary>
	/// For each class, refreshes unlock info item by item and notes whether something can be
	/// unlocked outright or with gems, then sets the two per-class badges.
	/// </summary>
	private void UpdateNewUnlockBadges() {
		UnlockItemData[] unlockItems = null;
		bool tankCanUnlock = false;
		bool rangeCanUnlock = false;
		bool magicCanUnlock = false;
		bool tankCanUnlockWithGems = false;
		bool rangeCanUnlockWithGems = false;
		bool magicCanUnlockWithGems = false;
		unlockItems = equipmentListContentTank.GetComponentsInChildren<UnlockItemData>(true);
		foreach(UnlockItemData unlock in unlockItems) {
			unlock.UpdateUnlockInfo();
			// The scan for a class stops at its first outright unlock, since the gem badge is then
			// hidden regardless; items after it are not refreshed here.
			if (unlock.CanUnlock()) {
				tankCanUnlock = true;
				break;
			}
			if (unlock.CanUnlockWithGems()) {
				tankCanUnlockWithGems = true;
			}
		}

		unlockItems = equipmentListContentRange.GetComponentsInChildren<UnlockItemData>(true);
		foreach(UnlockItemData unlock in unlockItems) {
			unlock.UpdateUnlockInfo();
			if (unlock.CanUnlock()) {
				rangeCanUnlock = true;
				break;
			}
			if (unlock.CanUnlockWithGems()) {
				rangeCanUnlockWithGems = true;
			}
		}

		unlockItems = equipmentListContentMagic.GetComponentsInChildren<UnlockItemData>(true);
		foreach(UnlockItemData unlock in unlockItems) {
			unlock.UpdateUnlockInfo();
			if (unlock.CanUnlock()) {
				magicCanUnlock = true;
				break;
			}
			if (unlock.CanUnlockWithGems()) {
				magicCanUnlockWithGems = true;
			}
		}

		newBadgeTank.SetActive(tankCanUnlock);
		newBadgeRange.SetActive(rangeCanUnlock);
		newBadgeMagic.SetActive(magicCanUnlock);

		// The gem badge shows only when no item of the class can be unlocked outright.
		newBadgeTankGems.SetActive(!tankCanUnlock && tankCanUnlockWithGems);
		newBadgeRangeGems.SetActive(!rangeCanUnlock && rangeCanUnlockWithGems);
		newBadgeMagicGems.SetActive(!magicCanUnlock && magicCanUnlockWithGems);
	}

	/// <summary>
	/// Overload for callers that need only the found or not-found result.
	/// </summary>
	private bool ShowUnlockArrows(bool show, bool includeGemUnlocks) {
		HeroClass dummyHeroClass;
		ItemPanelData dummyItem;
		return ShowUnlockArrows(show, includeGemUnlocks, out dummyHeroClass, out dummyItem);
	}

	/// <summary>
	/// Scans Tank, then Range, then Magic items. The first match fixes the returned class and
	/// panel, and the class defaults to Tank when nothing matches. With show false every arrow is
	/// hidden, and the items are still counted.
	/// </summary>
	private bool ShowUnlockArrows(bool show, bool includeGemUnlocks, out HeroClass firstUnlockableHeroClass, out ItemPanelData firstUnlockableItem) {
		// Gathers items in Tank, Range, Magic order; that order decides which item counts as
		// first.
		List<UnlockItemData> unlockItems = new List<UnlockItemData>();
		UnlockItemData[] newUnlockItems = null;
		firstUnlockableItem = null;
		newUnlockItems = equipmentListContentTank.GetComponentsInChildren<UnlockItemData>(true);
		unlockItems.AddRange(newUnlockItems);
		newUnlockItems = equipmentListContentRange.GetComponentsInChildren<UnlockItemData>(true);
		unlockItems.AddRange(newUnlockItems);
		newUnlockItems = equipmentListContentMagic.GetComponentsInChildren<UnlockItemData>(true);
		unlockItems.AddRange(newUnlockItems);
		firstUnlockableHeroClass = HeroClass.Tank;
		int count = 0;
		foreach(UnlockItemData unlock in unlockItems) {
			if(show == false) {
				unlock.hintArrow.SetActive(false);
			}
			// Gem-unlockable items count only when includeGemUnlocks is true.
			if(unlock.CanUnlock() || (includeGemUnlocks==true && unlock.CanUnlockWithGems())) {

				if(show == true) {
					unlock.hintArrow.SetActive(true);
					// A shown arrow also pulls the item to world z -3.1.
					unlock.transform.position = new Vector3(unlock.transform.position.x, unlock.transform.position.y, -3.1f);
				}
				if (count == 0) {
					firstUnlockableHeroClass = unlock.EquipementData.heroClass;
					// The panel is looked up in the matched item's own class list, not the
					// selected one.
					firstUnlockableItem = FindItemPanel(unlock.EquipementData.uid, firstUnlockableHeroClass);
				}
				count++;
			}
		}
		return count > 0;
	}

	/// <summary>
	/// Overload for callers that ignore which class and panel were found; the class passed in
	/// starts as Tank.
	/// </summary>
	private void ShowEquipArrows(bool show, bool onlyUnequipped) {
		HeroClass dummyHeroClass = HeroClass.Tank;
		ItemPanelData dummyItem;
		ShowEquipArrows(show, onlyUnequipped, ref dummyHeroClass, out dummyItem);
	}

	/// <summary>
	/// Arrows go on unlocked panels, and with onlyUnequipped only on ones not equipped. The class
	/// passed in is returned if any of its panels gets an arrow; otherwise the last class in Tank,
	/// Range, Magic order that got one; otherwise it is unchanged. firstPanel is the first arrowed
	/// panel in scan order. Example: passing Magic with arrows only in Tank and Range returns
	/// Range.
	/// </summary>
	private void ShowEquipArrows(bool show, bool onlyUnequipped, ref HeroClass heroClassToShow, out ItemPanelData firstPanel) {
		ItemPanelData[] panels = null;
		firstPanel = null;
		bool hasArrowBeenShown = false;

		HeroClass arrowHeroClass = heroClassToShow;

		panels = equipmentListContentTank.GetComponentsInChildren<ItemPanelData>(true);
		foreach(ItemPanelData panel in panels) {
			if (panel.isUnlocked)
			{
				bool moveToFront = show;
				if(onlyUnequipped == true) {
					// With onlyUnequipped, panels whose item is equipped get no arrow.
					moveToFront = moveToFront && !MainEngine.Equipments.IsEquipped(panel.equipmentUID);
				}
				panel.hintArrow.SetActive(moveToFront);
				// Every unlocked panel moves to world z -3.1 whether or not its arrow shows.
				panel.transform.position = new Vector3(panel.transform.position.x, panel.transform.position.y, -3.1f);
				if (moveToFront && !hasArrowBeenShown) {
					arrowHeroClass = HeroClass.Tank;
					// Once the class passed in gets an arrow, later classes no longer change the
					// result.
					hasArrowBeenShown = (arrowHeroClass == heroClassToShow);
					if (firstPanel == null) {
						firstPanel = panel;
					}
				}
			}
			else
			{
				// Locked panels return to local z -0.1, the depth AddEquipmentToList gives new
				// panels.
				panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, panel.transform.localPosition.y, -0.1f);
			}
		}		
		
		panels = equipmentListContentRange.GetComponentsInChildren<ItemPanelData>(true);
		foreach(ItemPanelData panel in panels) {
			if (panel.isUnlocked)
			{
				bool moveToFront = show;
				if(onlyUnequipped == true) {
					moveToFront = moveToFront && !MainEngine.Equipments.IsEquipped(panel.equipmentUID);
				}
				panel.hintArrow.SetActive(moveToFront);
				panel.transform.position = new Vector3(panel.transform.position.x, panel.transform.position.y, -3.1f);
				if (moveToFront && !hasArrowBeenShown) {
					arrowHeroClass = HeroClass.Range;
					hasArrowBeenShown = (arrowHeroClass == heroClassToShow);
					if (firstPanel == null) {
						firstPanel = panel;
					}
				}
			}
			else
			{
				panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, panel.transform.localPosition.y, -0.1f);
			}
		}		
		
		panels = equipmentListContentMagic.GetComponentsInChildren<ItemPanelData>(true);
		foreach(ItemPanelData panel in panels) {
			if (panel.isUnlocked)
			{
				bool moveToFront = show;
				if(onlyUnequipped == true) {
					moveToFront = moveToFront && !MainEngine.Equipments.IsEquipped(panel.equipmentUID);
				}
				panel.hintArrow.SetActive(moveToFront);
				panel.transform.position = new Vector3(panel.transform.position.x, panel.transform.position.y, -3.1f);
				if (moveToFront && !hasArrowBeenShown) {
					arrowHeroClass = HeroClass.Magic;
					hasArrowBeenShown = (arrowHeroClass == heroClassToShow);
					if (firstPanel == null) {
						firstPanel = panel;
					}
				}
			}
			else
			{
				panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, panel.transform.localPosition.y, -0.1f);
			}
		}

		// Writes the chosen class back through the ref parameter.
		heroClassToShow = arrowHeroClass;

	}
}
