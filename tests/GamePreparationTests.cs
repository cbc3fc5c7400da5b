using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SmoothMoves;
using UnityEngine;
using Xunit;

// Game preparation screen (issue 8): the "GamePreparation" scene is built as the editor holds it (root with
// GamePreparationScene and SystemGamePreparationController, its widgets and UI camera) and reached through MainEngine
// as the game does, with the options and store modal scenes of SceneFlowTests. The expedition is on level 2 of "main".
public class GamePreparationTests
{
	// ---- jobs ----

	[Fact]
	public void HealAndReviveSpendGemsAtTheirPricesAndSave()
	{
		SystemGamePreparationController c = Open(p =>
		{
			TutorialsDone(p);
			p.TankState.currentHealth = p.TankState.maxHealth / 2f;
			p.RangeState.currentHealth = 0f;
		});
		Assert.Equal("2", c.healTankCost.text);
		Assert.Equal("5", c.healRangeCost.text);
		Assert.Equal("HEAL", c.healKnightButton.Text);
		Assert.Equal("REVIVE", c.healArcherButton.Text);
		// The wizard is at full health, so only its disabled heal button shows.
		Assert.True(c.healWizardDisabledButton.gameObject.activeSelf && !c.healWizardButton.gameObject.activeSelf);

		Assert.True(c.healKnightButton.button.SimulateClick());
		// Gems start at 35, the value shown in OtherButtonsOpenTheModalsOnTheirTabsAndGoBack.
		// Healing a half-wounded hero costs 2, so 35 - 2 = 33.
		Assert.Equal(33, Gems());
		Assert.Equal("33", c.premiumCurrencyValue.Text);
		Assert.Equal(MainEngine.PlayerProgress.TankState.maxHealth, MainEngine.PlayerProgress.TankState.currentHealth);
		// Once the knight is healed, its heal button gives way to the disabled one.
		Assert.True(c.healKnightDisabledButton.gameObject.activeSelf && !c.healKnightButton.gameObject.activeSelf);

		c.healArcherButton.button.SimulateClick();
		// Reviving a hero at zero health costs 5, so 33 - 5 = 28.
		Assert.Equal(28, Gems());
		Assert.Equal(MainEngine.PlayerProgress.RangeState.maxHealth, MainEngine.PlayerProgress.RangeState.currentHealth);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == "Hard Currency Spent" && e.Parameters["Reason"] == "Character Revive" && e.Parameters["Quantity"] == "5");
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.HeroHealingBought && e.Parameters["Hero Class"] == "Range" && e.Parameters["Revive"] == "True");
		Assert.Contains(Social.ReportedProgress, r => r.Id == AchievementHelper.Heal.Id);
		Assert.Contains(Social.ReportedProgress, r => r.Id == AchievementHelper.Revive.Id);

		PlayerProgress saved = new PlayerProgress();
		// A fresh PlayerProgress is loaded from storage to show the purchase was saved, not only
		// held in memory.
		Assert.True(saved.Load());
		Assert.Equal(saved.RangeState.maxHealth, saved.RangeState.currentHealth);
		Assert.Equal(28, PlayerPrefs.GetInt("Premium"));
	}

	[Fact]
	public void RefillsAddOneConsumablePerClickForGems()
	{
		SystemGamePreparationController c = Open(p => { TutorialsDone(p); Empty(p.InventoryState); });
		Assert.Equal(new[] { "1", "1", "2" }, new[] { c.refillBombsCost.text, c.refillHealingPotionsCost.text, c.refillInvulnerabilityPotionsCost.text });
		Assert.False(c.cheatsButton.gameObject.activeSelf);

		c.bombsButton.button.SimulateClick();
		c.healingPotionsButton.button.SimulateClick();
		c.invulnerabilityPotionsButton.button.SimulateClick();

		InventoryState inventory = MainEngine.PlayerProgress.InventoryState;
		Assert.Equal(1, inventory.bombCount);
		Assert.Equal(1, inventory.healingPotionCount);
		Assert.Equal(1, inventory.invulnerabilityPotionCount);
		// Refill prices are 1, 1 and 2, so 35 - 4 = 31 gems remain.
		Assert.Equal(35 - 1 - 1 - 2, Gems());
		Assert.Equal("31", c.premiumCurrencyValue.Text);
		// The item bars show the count against the capacity: 1 of 3 bombs, 1 of 2 invulnerability potions.
		Assert.Equal(8f + 72f / 3f, c.bombsHealth.bar.dimensions.x, 3);
		Assert.Equal(8f + 72f / 2f, c.invulnerabilityPotionsHealth.bar.dimensions.x, 3);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.ConsumableBought && e.Parameters["Consumable"] == "Invulnerability Potions" && e.Parameters["Price"] == "2");
		Assert.Equal(3, FlurryAndroid.LoggedEvents.Count(e => e.Name == "Hard Currency Spent"));
	}

	[Fact]
	public void PanelsSlideByTheScreenWidthAndTheBackKeyReturnsOrCancelsTheConfirmation()
	{
		SystemGamePreparationController c = Open(TutorialsDone);
		// The panels slide by the UI camera's screen width, which here equals Screen.width.
		float width = GamePreparationScene.Instance.FindTkCameraUI().ScreenExtents.width;
		Assert.Equal((float)Screen.width, width);
		Assert.Equal(Vector3.zero, c.itemsPanel.transform.localPosition);
		Assert.Equal(new Vector3(width, 0f, 0f), c.charactersPanel.transform.localPosition);

		Assert.True(c.toCharactersButton.SimulateClick());
		// Half a second is enough for the slide to finish.
		PlayerLoop.StepSeconds(0.5f);
		Assert.Equal(new Vector3(-width, 0f, 0f), c.itemsPanel.transform.localPosition);
		Assert.Equal(Vector3.zero, c.charactersPanel.transform.localPosition);
		Assert.True(c.animationDataKnight.UnitBoneAnimation.IsPlaying("Idle"));

		Input.PressKey(KeyCode.Escape);
		PlayerLoop.StepSeconds(0.5f);
		Assert.Equal(Vector3.zero, c.itemsPanel.transform.localPosition);
		Assert.Equal(new Vector3(width, 0f, 0f), c.charactersPanel.transform.localPosition);

		// With the options modal open, the back key cancels its confirmation and the panels stay.
		ModalData options = GamePreparationScene.Instance.OptionsModal;
		// The options modal shows its expedition objects because an expedition has been started.
		Assert.True(options.GetComponent<SystemOptionsModalController>().expeditionObjects[0].activeSelf);
		c.optionsButton.SimulateClick();
		// The confirmation is opened directly, so the back key below has something to cancel
		// instead of leaving the screen.
		options.GetComponent<SystemOptionsModalController>().confirmationPanel.SetActive(true);
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.StepSeconds(0.5f);
		Assert.False(options.GetComponent<SystemOptionsModalController>().confirmationPanel.activeSelf);
		Assert.True(options.IsOpen);
		Assert.Equal(Vector3.zero, c.itemsPanel.transform.localPosition);
	}

	[Fact]
	public void StartingTheLevelMarksTheTutorialsSavesAndLoadsTheLevelBehindTheLoadingScreen()
	{
		// The tutorials are left unfinished and the knight is wounded, so both the items and heal
		// tutorials show.
		SystemGamePreparationController c = Open(p => p.TankState.currentHealth = 1f);
		string level = MainEngine.Levels.GetLevelConfiguration("main", 1).SceneName;
		Application.RegisterScene(level, () => new GameObject("Level"));
		Assert.True(c.tutorialItemsElements.All(e => e.activeSelf) && c.tutorialHealElements.All(e => e.activeSelf));
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.TutorialLevelPrep);
		c.healKnightButton.button.SimulateClick();

		Assert.True(c.startLevelButton.SimulateClick());

		CompletionState done = MainEngine.PlayerProgress.CompletionState;
		Assert.True(done.isLevelPrepTutoItemCompleted && done.isLevelPrepTutoHealCompleted);
		PlayerProgress saved = new PlayerProgress();
		Assert.True(saved.Load());
		Assert.True(saved.CompletionState.isLevelPrepTutoItemCompleted && saved.CompletionState.isLevelPrepTutoHealCompleted);
		// The heal achievement is written to the player prefs file before the level loads.
		Assert.Contains("i\tAchievement_heal\t1", File.ReadAllText(Path.Combine(TestGame.DataFolder, "playerprefs.txt")));
		Assert.Equal(1, SceneFlowTests.Posted("Stop_Main_Menu"));
		Assert.True(MainEngine.LoadingScene.gameObject.activeSelf);
		Assert.True(MainEngine.LoadingScene.progressRoot.activeSelf);
		// Both the preparation screen and the main menu are unloaded before the level scene starts
		// loading.
		Assert.Equal(LoadingState.Unloaded, MainEngine.GamePreparationSceneData.LoadingState);
		Assert.Equal(LoadingState.Unloaded, MainEngine.MainMenuSceneData.LoadingState);
		TestGame.StepUntil(() => Application.loadedLevelName == level, 10);
		Assert.Equal(LoadingState.Loading, MainEngine.GameSceneData.LoadingState);
	}

	[Fact]
	public void OtherButtonsOpenTheModalsOnTheirTabsAndGoBack()
	{
		// Turning on dev mode makes the cheats button available. Without it the button stays
		// hidden, as the refill test shows.
		SystemGamePreparationController c = Open(p => SceneFlowTests.Set(MainEngine.Instance, "devModeEnabled", true));
		ModalData store = GamePreparationScene.Instance.StoreModal;
		Assert.Equal("Expedition #1 - DRIPPING HALLS", c.titleText.text);
		Assert.Equal("35", c.premiumCurrencyValue.Text);
		Assert.Equal(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), c.standardCurrencyValue.Text);

		Assert.True(c.cheatsButton.SimulateClick());
		Assert.True(c.cheatModal.IsOpen);
		c.cheatModal.CloseModal();
		c.optionsButton.SimulateClick();
		Assert.True(GamePreparationScene.Instance.OptionsModal.IsOpen);
		GamePreparationScene.Instance.OptionsModal.CloseModal();
		foreach ((tk2dUIItem button, string tab, string entry) in new[] { (c.storeButton, "Specials", "Store Button"),
			(c.standardCurrenyButton, "SoftCurrency", "Soft Currency Button"), (c.premiumCurrencyButton, "HardCurrency", "Hard Currency Button") })
		{
			Assert.True(button.SimulateClick());
			Assert.True(store.IsOpen);
			Assert.Equal(tab, store.openingParam);
			Assert.Equal(entry, FlurryAndroid.LoggedEvents.Last(e => e.Name == AnalyticsEvents.StoreEntryPoint).Parameters["Point of Entry"]);
			store.CloseModal();
		}

		c.backButton.SimulateClick();
		TestGame.StepUntil(() => MainEngine.MainMenuSceneData.IsActive);
		Assert.Equal(LoadingState.Unloaded, MainEngine.GamePreparationSceneData.LoadingState);
	}

	// ---- rules ----

	[Fact]
	public void HealsAndRefillsAreFreeAndShowZeroWhileTheirTutorialsAreUnfinished()
	{
		SystemGamePreparationController c = Open(p => { p.MagicState.currentHealth = 0f; Empty(p.InventoryState); });
		// All four prices read 0 because neither level-prep tutorial is finished.
		Assert.Equal(new[] { "0", "0", "0", "0" }, new[] { c.healMagicCost.text, c.refillBombsCost.text, c.refillHealingPotionsCost.text, c.refillInvulnerabilityPotionsCost.text });

		c.healWizardButton.button.SimulateClick();
		c.bombsButton.button.SimulateClick();
		c.healingPotionsButton.button.SimulateClick();
		c.invulnerabilityPotionsButton.button.SimulateClick();

		Assert.Equal(MainEngine.PlayerProgress.MagicState.maxHealth, MainEngine.PlayerProgress.MagicState.currentHealth);
		InventoryState inventory = MainEngine.PlayerProgress.InventoryState;
		Assert.Equal(new[] { 1, 1, 1 }, new[] { inventory.bombCount, inventory.healingPotionCount, inventory.invulnerabilityPotionCount });
		Assert.Equal(35, Gems());
		Assert.DoesNotContain(FlurryAndroid.LoggedEvents, e => e.Name == "Hard Currency Spent");
		// The buy sound still plays for free items, once per click.
		Assert.Equal(4, SceneFlowTests.Posted("Play_Buy_Item"));
	}

	[Fact]
	public void WithTooFewGemsNothingIsBoughtAndTheStoreOpensOnGems()
	{
		SystemGamePreparationController c = Open(p =>
		{
			TutorialsDone(p);
			p.TankState.currentHealth = 1f;
			Empty(p.InventoryState);
		});
		// This leaves 1 gem, below the 2 that both the knight heal and the invulnerability potion
		// cost.
		MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, 34);
		ModalData store = GamePreparationScene.Instance.StoreModal;

		foreach ((UIButtonHelper button, string entry) in new[] { (c.healKnightButton, "Hero Heal"), (c.invulnerabilityPotionsButton, "Buying Invulnerability Potion") })
		{
			button.button.SimulateClick();
			Assert.True(store.IsOpen);
			Assert.Equal("HardCurrency", store.openingParam);
			Assert.Equal(entry, FlurryAndroid.LoggedEvents.Last(e => e.Name == AnalyticsEvents.StoreEntryPoint).Parameters["Point of Entry"]);
			store.CloseModal();
		}

		Assert.Equal(1f, MainEngine.PlayerProgress.TankState.currentHealth);
		Assert.Equal(0, MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount);
		Assert.Equal(1, Gems());
		// A failed purchase leaves the buttons in place, so the player can retry after visiting
		// the store.
		Assert.True(c.healKnightButton.gameObject.activeSelf && c.invulnerabilityPotionsButton.gameObject.activeSelf);
	}

	[Fact]
	public void RefillsStopAtTheCapacity()
	{
		SystemGamePreparationController c = Open(p =>
		{
			TutorialsDone(p);
			// The capacity is 3, as the count check below shows, so this starts at 2 and one
			// refill fills it.
			p.InventoryState.bombCount = MainEngine.ConsumableSettings.BombSettings.Capacity - 1;
		});
		Assert.True(c.bombsButton.gameObject.activeSelf && c.refillBombsCost.gameObject.activeSelf);

		c.bombsButton.button.SimulateClick();
		Assert.Equal(3, MainEngine.PlayerProgress.InventoryState.bombCount);
		Assert.False(c.bombsButton.gameObject.activeSelf || c.refillBombsCost.gameObject.activeSelf);
		Assert.True(c.bombsDisabledButton.gameObject.activeSelf);
		// Once the bombs are full the hidden button takes no click, and the gem count confirms
		// only the first refill was charged: 35 - 1 = 34.
		Assert.False(c.bombsButton.button.SimulateClick());
		Assert.Equal(34, Gems());
	}

	[Fact]
	public void TheHealTutorialStaysPendingWhenNoHeroWasWounded()
	{
		// With no setup no hero is wounded, so the heal tutorial never shows. Starting the level
		// then completes only the items tutorial.
		SystemGamePreparationController c = Open();
		Assert.DoesNotContain(c.tutorialHealElements, e => e.activeSelf);

		c.startLevelButton.SimulateClick();
		Assert.True(MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoItemCompleted);
		Assert.False(MainEngine.PlayerProgress.CompletionState.isLevelPrepTutoHealCompleted);
	}

	[Fact]
	public void HelpOpensFromTheOptionsAndItsBackKeyReturnsHere()
	{
		SystemGamePreparationController c = Open(TutorialsDone);
		ModalData options = GamePreparationScene.Instance.OptionsModal;
		c.optionsButton.SimulateClick();
		Assert.True(options.GetComponent<SystemOptionsModalController>().helpButton.SimulateClick());
		// Help replaces the options modal, while the preparation screen stays loaded, so the back
		// key returns to it without reloading.
		Assert.False(options.IsOpen);
		TestGame.StepUntil(() => MainEngine.HelpSceneData.IsActive);
		Assert.Equal(LoadingState.Loaded, MainEngine.GamePreparationSceneData.LoadingState);

		Input.PressKey(KeyCode.Escape);
		// A single frame is enough for the back key to switch scenes.
		PlayerLoop.Step();
		Assert.True(MainEngine.GamePreparationSceneData.IsActive);
		Assert.Equal(LoadingState.Unloaded, MainEngine.HelpSceneData.LoadingState);
		Assert.Equal(1, SceneFlowTests.Posted("Play_Back"));
	}

	[Fact]
	public void AbandoningAsksFirstThenEndsTheExpeditionSavesAndGoesToTeamSetup()
	{
		SystemGamePreparationController c = Open(TutorialsDone);
		// Abandoning loads team setup, so its scene has to be registered first.
		Application.RegisterScene(TeamSetupSceneData.LoadSceneName, TeamSetupTests.BuildScene);
		SystemOptionsModalController options = GamePreparationScene.Instance.OptionsModal.GetComponent<SystemOptionsModalController>();
		c.optionsButton.SimulateClick();
		Assert.True(options.abandonButton.SimulateClick());
		Assert.True(options.confirmationPanel.activeSelf);
		Assert.True(options.cancelButton.SimulateClick());
		Assert.False(options.confirmationPanel.activeSelf);
		Assert.True(GamePreparationScene.Instance.OptionsModal.IsOpen);
		Assert.DoesNotContain(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.AbandonExpedition);

		options.abandonButton.SimulateClick();
		Assert.True(options.confirmAbandonButton.SimulateClick());
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.AbandonExpedition);
		// Abandoning also logs the end of the expedition, marked as abandoned.
		Assert.Equal("True", FlurryAndroid.LoggedEvents.Last(e => e.Name == AnalyticsEvents.EndOfExpedition).Parameters["Abandoned?"]);
		PlayerProgress saved = new PlayerProgress();
		Assert.True(saved.Load());
		Assert.False(saved.ExpeditionState.HasStartedExpedition);
		Assert.True(MainEngine.LoadingScene.gameObject.activeSelf);
		TestGame.StepUntil(() => MainEngine.TeamSetupSceneData.IsActive);
		Assert.Equal(LoadingState.Unloaded, MainEngine.GamePreparationSceneData.LoadingState);
	}

	// ---- builders ----

	// Boots with the loading screen and modal scenes (SceneFlowTests), starts an expedition on level 2 of "main",
	// lets the test adjust the progress, and switches to the preparation screen as team setup does.
	static SystemGamePreparationController Open(Action<PlayerProgress> setup = null)
	{
		SceneFlowTests.BootWithScenes();
		PlayerProgress progress = MainEngine.PlayerProgress;
		progress.StartNewExpedition("main");
		// The index is zero-based, so 1 is level 2 of "main". The start-level test fetches the
		// same level with GetLevelConfiguration("main", 1).
		progress.ExpeditionState.currentLevelIndex = 1;
		// The setup runs after the expedition starts and before the scene is built, so the screen
		// reads the adjusted progress when it opens.
		if (setup != null) setup(progress);
		Application.RegisterScene(GamePreparationSceneData.LoadSceneName, BuildScene);
		MainEngine.SwitchToScene(MainEngine.GamePreparationSceneData, SceneSwitchOptions.RequiresLoadingScreen);
		TestGame.StepUntil(() => MainEngine.GamePreparationSceneData.IsActive && MainEngine.GamePreparationSceneData.LoadingState == LoadingState.Loaded);
		// Half a second lets the screen finish opening. The posted sound events are then cleared,
		// so Posted counts in the tests (Play_Buy_Item, Play_Back, Stop_Main_Menu) only include
		// what the test itself triggers.
		PlayerLoop.StepSeconds(0.5f);
		AkSoundEngine.PostedEvents.Clear();
		return GamePreparationScene.Instance.GetComponent<SystemGamePreparationController>();
	}

	static void TutorialsDone(PlayerProgress p)
	{
		p.CompletionState.isLevelPrepTutoItemCompleted = true;
		p.CompletionState.isLevelPrepTutoHealCompleted = true;
	}

	static void Empty(InventoryState inventory)
	{
		inventory.bombCount = inventory.healingPotionCount = inventory.invulnerabilityPotionCount = 0;
	}

	static int Gems() { return MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium); }

	// The scene root with the scene and the controller, the UI camera, and a widget of its type for each field.
	public static void BuildScene()
	{
		GameObject root = new GameObject("GamePreparation");
		root.AddComponent<GamePreparationScene>();
		SystemGamePreparationController c = root.AddComponent<SystemGamePreparationController>();
		GameObject camera = SceneFlowTests.Child(root, "UICamera");
		camera.tag = "UI Camera";
		camera.AddComponent<tk2dCamera>();
		camera.AddComponent<tk2dUIManager>();
		// This is a plain object rather than a component, so the field loop below skips it and it
		// is set here.
		c.healthDisplaySettings = new HealthDisplaySettings();
		// Each public GameObject or component field gets a child named after the field. Each array
		// field gets two GameObjects named with 0 and 1 appended. Array fields are assumed to hold
		// GameObjects, and any other element type would make SetValue throw.
		foreach (FieldInfo f in typeof(SystemGamePreparationController).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (t.IsArray)
				f.SetValue(c, new[] { Widget(typeof(GameObject), f.Name + "0", root), Widget(typeof(GameObject), f.Name + "1", root) }.Cast<GameObject>().ToArray());
			else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				f.SetValue(c, Widget(t, f.Name, root));
		}
		// Tutorial elements start hidden. The controller shows them only while a tutorial is
		// pending, which the tutorial tests check.
		foreach (GameObject element in c.tutorialItemsElements.Concat(c.tutorialHealElements))
			element.SetActive(false);
		c.itemsStartLevelButton.gameObject.SetActive(false);
	}

	static object Widget(Type t, string name, GameObject root)
	{
		GameObject go = SceneFlowTests.Child(root, name);
		if (t == typeof(GameObject)) return go;
		Component widget = go.AddComponent(t);
		// A button needs its tk2dUIItem for SimulateClick and a label for Text.
		if (widget is UIButtonHelper helper)
		{
			helper.button = go.AddComponent<tk2dUIItem>();
			helper.label = go.AddComponent<tk2dTextMesh>();
		}
		else if (widget is UnitHealthDisplay health)
			health.bar = go.AddComponent<tk2dSlicedSprite>();
		else if (widget is UnitAnimationData hero)
		{
			// Idle loops, and the panel test checks it is playing. Death plays once.
			hero.boneAnimation = go.AddComponent<BoneAnimation>();
			hero.boneAnimation.AddClip("Idle", 1f, WrapMode.Loop);
			hero.boneAnimation.AddClip("Death", 1f, WrapMode.Once);
		}
		return widget;
	}
}
