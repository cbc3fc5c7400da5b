/*
 * Provides a cheats modal whose buttons edit the player's saved progress and, while a game scene
 * is running, its live party and level. Click handlers are attached in RegisterDataEvents and
 * detached in UnregisterDataEvents. Each one calls into MainEngine managers such as
 * PlayerProgress, CurrencyManager and Equipments. Handlers that change coins, gems or MacGuffin
 * counts then redraw the matching labels from the stored values, so the labels show what the
 * managers hold, not a local tally. The modal closes through the ModalData on the same GameObject,
 * by the Back button, the Escape key or Kill All inside a game scene.
 */
using System;
using SmoothMoves;
using UnityEngine;

public class SystemCheatsModalController : BaseSystem {
	public tk2dUIItem buttonBack;
	public tk2dUIItem buttonClearSave;
	public tk2dUIItem buttonRemoveCoins;
	public tk2dUIItem buttonAddCoins;
	public tk2dUIItem buttonRemoveGems;
	public tk2dUIItem buttonAddGems;
	public tk2dUIItem buttonMacGuffin100;
	public tk2dUIItem buttonMacGuffin200;
	public tk2dUIItem buttonMacGuffin300;
	public tk2dUIItem buttonMacGuffin101;
	public tk2dUIItem buttonMacGuffin201;
	public tk2dUIItem buttonMacGuffin301;
	public tk2dUIItem buttonMacGuffin102;
	public tk2dUIItem buttonMacGuffin202;
	public tk2dUIItem buttonMacGuffin302;
	public tk2dUIItem buttonMacGuffinAll;
	public tk2dUIItem buttonGearKnight;
	public tk2dUIItem buttonGearRogue;
	public tk2dUIItem buttonGearWizard;
	public tk2dUIItem buttonGearAll;
	public tk2dUIItem buttonSkipLevel;
	public tk2dUIItem buttonRefill;
	public tk2dUIItem buttonHealAll;
	public tk2dUIItem buttonKillAll;
	public tk2dTextMesh labelCoins;
	public tk2dTextMesh labelGems;
	public tk2dTextMesh labelMacGuffin100;
	public tk2dTextMesh labelMacGuffin200;
	public tk2dTextMesh labelMacGuffin300;
	public tk2dTextMesh labelMacGuffin101;
	public tk2dTextMesh labelMacGuffin201;
	public tk2dTextMesh labelMacGuffin301;
	public tk2dTextMesh labelMacGuffin102;
	public tk2dTextMesh labelMacGuffin202;
	public tk2dTextMesh labelMacGuffin302;
	/// <summary>
	/// Number of CollectedMacGuffin calls made per MacGuffin click. With the default 1 a click adds
	/// one collection and with 3 it adds three; at 0 or below the loops do nothing, but the labels
	/// still refresh.
	/// </summary>
	public int macGuffinIncrement = 1;
	/// <summary>
	/// Amounts added or spent per coin and gem click; when adding, the same amount is also reported
	/// to the achievement helper.
	/// </summary>
	public int coinsIncrement = 1000;
	public int gemsIncrement = 50;
	protected ModalData modalData;
	
	protected override void Awake() {
		base.Awake();
		// ModalData is fetched from this GameObject and is used by Back, Escape and Kill All to
		// close the modal.
		modalData = GetComponent<ModalData>();
	}
	
	protected override void Start() {
		base.Start();
		// The labels are filled once at start from saved progress; after that only the handlers
		// below refresh them.
		UpdateMacGuffinLabels();
		UpdateCurrencyLabels();
	}
	
	protected override void RegisterDataEvents() {
		// Every button field must be assigned, since subscribing on an unassigned one throws.
		// UnregisterDataEvents removes the same handlers and calls base last, mirroring this
		// order.
		base.RegisterDataEvents();
		buttonBack.OnClick += OnBackClicked;
		buttonClearSave.OnClick += OnClearSaveClicked;
		buttonRemoveCoins.OnClick += OnRemoveCoinsClicked;
		buttonAddCoins.OnClick += OnAddCoinsClicked;
		buttonRemoveGems.OnClick += OnRemoveGemsClicked;
		buttonAddGems.OnClick += OnAddGemsClicked;
		buttonMacGuffin100.OnClick += OnMacGuffin100Clicked;
		buttonMacGuffin200.OnClick += OnMacGuffin200Clicked;
		buttonMacGuffin300.OnClick += OnMacGuffin300Clicked;
		buttonMacGuffin101.OnClick += OnMacGuffin101Clicked;
		buttonMacGuffin201.OnClick += OnMacGuffin201Clicked;
		buttonMacGuffin301.OnClick += OnMacGuffin301Clicked;
		buttonMacGuffin102.OnClick += OnMacGuffin102Clicked;
		buttonMacGuffin202.OnClick += OnMacGuffin202Clicked;
		buttonMacGuffin302.OnClick += OnMacGuffin302Clicked;
		buttonMacGuffinAll.OnClick += OnMacGuffinAllClicked;
		buttonGearKnight.OnClick += OnGearKnightClicked;
		buttonGearRogue.OnClick += OnGearRogueClicked;
		buttonGearWizard.OnClick += OnGearWizardClicked;
		buttonGearAll.OnClick += OnGearAllClicked;
		buttonSkipLevel.OnClick += OnSkipLevelClicked;
		buttonRefill.OnClick += OnRefillClicked;
		buttonHealAll.OnClick += OnHealAllClicked;
		buttonKillAll.OnClick += OnKillAllClicked;
	}
	
	protected override void UnregisterDataEvents() {
		buttonBack.OnClick -= OnBackClicked;
		buttonClearSave.OnClick -= OnClearSaveClicked;
		buttonRemoveCoins.OnClick -= OnRemoveCoinsClicked;
		buttonAddCoins.OnClick -= OnAddCoinsClicked;
		buttonRemoveGems.OnClick -= OnRemoveGemsClicked;
		buttonAddGems.OnClick -= OnAddGemsClicked;
		buttonMacGuffin100.OnClick -= OnMacGuffin100Clicked;
		buttonMacGuffin200.OnClick -= OnMacGuffin200Clicked;
		buttonMacGuffin300.OnClick -= OnMacGuffin300Clicked;
		buttonMacGuffin101.OnClick -= OnMacGuffin101Clicked;
		buttonMacGuffin201.OnClick -= OnMacGuffin201Clicked;
		buttonMacGuffin301.OnClick -= OnMacGuffin301Clicked;
		buttonMacGuffin102.OnClick -= OnMacGuffin102Clicked;
		buttonMacGuffin202.OnClick -= OnMacGuffin202Clicked;
		buttonMacGuffin302.OnClick -= OnMacGuffin302Clicked;
		buttonMacGuffinAll.OnClick -= OnMacGuffinAllClicked;
		buttonGearKnight.OnClick -= OnGearKnightClicked;
		buttonGearRogue.OnClick -= OnGearRogueClicked;
		buttonGearWizard.OnClick -= OnGearWizardClicked;
		buttonGearAll.OnClick -= OnGearAllClicked;
		buttonSkipLevel.OnClick -= OnSkipLevelClicked;
		buttonRefill.OnClick -= OnRefillClicked;
		buttonHealAll.OnClick -= OnHealAllClicked;
		buttonKillAll.OnClick -= OnKillAllClicked;
		base.UnregisterDataEvents();
	}
	
	private void UpdateCurrencyLabels() {
		// Each label is read back from CurrencyManager and then committed so the tk2d text mesh
		// rebuilds with the new string.
		labelCoins.text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
		labelCoins.Commit();
		labelGems.text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
		labelGems.Commit();
	}
	
	private void UpdateMacGuffinLabels() {
		// Only the nine fixed ids 100 to 302 are shown. An id missing from the MacGuffins
		// dictionary leaves its label with whatever text it already had.
		int value = 0;
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(100, out value)) {
			labelMacGuffin100.text = value.ToString();
			labelMacGuffin100.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(200, out value)) {
			labelMacGuffin200.text = value.ToString();
			labelMacGuffin200.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(300, out value)) {
			labelMacGuffin300.text = value.ToString();
			labelMacGuffin300.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(101, out value)) {
			labelMacGuffin101.text = value.ToString();
			labelMacGuffin101.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(201, out value)) {
			labelMacGuffin201.text = value.ToString();
			labelMacGuffin201.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(301, out value)) {
			labelMacGuffin301.text = value.ToString();
			labelMacGuffin301.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(102, out value)) {
			labelMacGuffin102.text = value.ToString();
			labelMacGuffin102.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(202, out value)) {
			labelMacGuffin202.text = value.ToString();
			labelMacGuffin202.Commit();
		}
		if(MainEngine.PlayerProgress.MacGuffins.TryGetValue(302, out value)) {
			labelMacGuffin302.text = value.ToString();
			labelMacGuffin302.Commit();
		}
	}
	
	private void OnBackClicked() {
		modalData.CloseModal();
	}

	private void OnKillAllClicked() {
		// Outside a game scene only the saved currentHealth of each character is zeroed and the
		// modal stays open. Inside one, only the live party members' UnitStats are zeroed and the
		// modal closes.
		GameScene gameScene = GameScene.Instance;
		if(gameScene == null) {
			foreach(CharacterSaveState characterSaveState in MainEngine.PlayerProgress.CharacterSaveStates) {
				characterSaveState.currentHealth = 0;
			}
			return;
		}
		foreach(ServiceAdventurerPartyMember member in gameScene.AdventurerParty.PartyMembers) {
			member.UnitStats.Health = 0;
		}
		modalData.CloseModal();
	}

	private void OnHealAllClicked() {
		// Saved characters are always restored to maxHealth, even when a game scene is running.
		foreach(CharacterSaveState characterSaveState in MainEngine.PlayerProgress.CharacterSaveStates) {
			characterSaveState.currentHealth = characterSaveState.maxHealth;
		}
		GameScene gameScene = GameScene.Instance;
		if(gameScene == null) {
			return;
		}
		foreach(ServiceAdventurerPartyMember member in gameScene.AdventurerParty.PartyMembers) {
			// Members at 0 or less are skipped, so fallen members stay down: a member at 0 stays
			// at 0, while one at 3 of 10 goes to 10.
			if(member.UnitStats.Health <= 0) {
				continue;
			}
			member.UnitStats.Health = member.UnitStats.MaxHealth;
		}
	}

	//////////////////////////////////////////////////////////////////
	// Inventory stuff
	//////////////////////////////////////////////////////////////////
	private void OnRefillClicked() {
		// Bombs, healing potions and invulnerability potions are refilled on the saved inventory;
		// no label here shows them, so nothing is redrawn.
		MainEngine.PlayerProgress.InventoryState.RefillBombCount();
		MainEngine.PlayerProgress.InventoryState.RefillHealingPotionCount();
		MainEngine.PlayerProgress.InventoryState.RefillInvulnerabilityPotionCount();
	}

	//////////////////////////////////////////////////////////////////
	// Level stuff
	//////////////////////////////////////////////////////////////////
	private void OnSkipLevelClicked() {
		// Does nothing outside a game scene.
		GameScene gameScene = GameScene.Instance;
		if(gameScene == null) {
			return;
		}
		LevelStateData levelState = gameScene.FindLevelStateData();
		// The level is marked completed only when its LevelStateData is found; the scene switch
		// below happens either way.
		if(levelState != null) {
			levelState.LevelState = LevelState.LevelCompleted;
		}
		SceneSwitchOptions options = SceneSwitchOptions.RequiresLoadingScreen
				| SceneSwitchOptions.UnloadOtherScenes
				| SceneSwitchOptions.ShowProgress;
		CompletionState completionState = MainEngine.PlayerProgress.CompletionState;
		// The rating is added only once gear is unlocked and from the fifth expedition on: with
		// gear unlocked, a counter of 5 adds ShowRating and a counter of 4 does not.
		if(completionState.didUnlockGear && completionState.expeditionCounter > 4) {
			options |= SceneSwitchOptions.ShowRating;
		}
		MainEngine.SwitchToScene(MainEngine.GamePreparationSceneData, options);
	}

	private void OnGearAllClicked() {
		// Each equipment uid is added to the unlocked set. In the class handlers below, Wizard
		// maps to Magic, Rogue to Range and Knight to Tank.
		foreach(EquipmentData equipment in MainEngine.Equipments.GetAllEquipment()) {
			MainEngine.PlayerProgress.UnlockedEquipment.Add(equipment.uid);
		}
	}
	
	private void OnGearWizardClicked() {
		foreach(EquipmentData equipment in  MainEngine.Equipments.GetAllEquipmentForClass(HeroClass.Magic)) {
			MainEngine.PlayerProgress.UnlockedEquipment.Add(equipment.uid);
		}
	}
	
	private void OnGearRogueClicked() {
		foreach(EquipmentData equipment in  MainEngine.Equipments.GetAllEquipmentForClass(HeroClass.Range)) {
			MainEngine.PlayerProgress.UnlockedEquipment.Add(equipment.uid);
		}
	}
	
	private void OnGearKnightClicked() {
		foreach(EquipmentData equipment in  MainEngine.Equipments.GetAllEquipmentForClass(HeroClass.Tank)) {
			MainEngine.PlayerProgress.UnlockedEquipment.Add(equipment.uid);
		}
	}
	
	private void OnMacGuffinAllClicked() {
		// Every known MacGuffin gets macGuffinIncrement collections, including ids that have no
		// label here.
		foreach(MacGuffinDescription macGuffinDescription in MainEngine.MacGuffins.GetAllMacGuffins()) {
			for(int i = 0; i < macGuffinIncrement; ++i) {
				MainEngine.PlayerProgress.CollectedMacGuffin(macGuffinDescription.uid);
			}
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin302Clicked() {
		// The single-id handlers below differ only in the hard-coded id they pass to
		// CollectedMacGuffin.
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(302);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin202Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(202);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin102Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(102);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin301Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(301);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin201Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(201);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin101Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(101);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin300Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(300);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin200Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(200);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnMacGuffin100Clicked() {
		for(int i = 0; i < macGuffinIncrement; ++i) {
			MainEngine.PlayerProgress.CollectedMacGuffin(100);
		}
		UpdateMacGuffinLabels();
	}
	
	private void OnAddGemsClicked() {
		// Adding also reports the same amount to the gem achievement, so cheated gems count toward
		// it.
		MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, gemsIncrement);
		AchievementHelper.ReportProgress(AchievementHelper.CollectGems, gemsIncrement);
		UpdateCurrencyLabels();
	}
	
	private void OnRemoveGemsClicked() {
		// Spending reports no achievement progress. The label is redrawn from the manager, so it
		// shows whatever balance SpendCurrency leaves.
		MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, gemsIncrement);
		UpdateCurrencyLabels();
	}
	
	private void OnAddCoinsClicked() {
		MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, coinsIncrement);
		// As with gems, the added coins are also reported to the coin achievement.
		AchievementHelper.ReportProgress(AchievementHelper.CollectCoins, coinsIncrement);
		UpdateCurrencyLabels();
	}
	
	private void OnRemoveCoinsClicked() {
		MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Standard, coinsIncrement);
		UpdateCurrencyLabels();
	}
	
	private void OnClearSaveClicked() {
		// Only the MacGuffin labels are redrawn after clearing; the coin and gem labels keep their
		// text until a currency button is pressed.
		MainEngine.PlayerProgress.ClearProgress();
		UpdateMacGuffinLabels();
	}

	protected void Update() {
		// Escape closes the modal the same way the Back button does.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnBackClicked();
		}
	}
}
