// The in-game interface and the end of a level: SystemGameSceneController on a LevelBuilder level, with its HUD,
// panels and modals built as the level scene holds them, and the options and store modal scenes it loads.
using System;
using System.Collections.Generic;
using System.Linq;
using SmoothMoves;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds the in-game HUD by hand, giving each of SystemGameSceneController's fields its object by
/// name, then drives it through simulated button presses, the Escape key and stepped frames. Most
/// tests start by loading a fresh level through Load and assert on the very objects the controller
/// was given.
/// </summary>
public class GameInterfaceTests
{
	// What a test presses and reads; the controls objects are the controller's own.
	public class Hud
	{
		/// <summary>
		/// Controller is the component under test; the other fields hold the same objects handed to
		/// it through Set, so assertions can read them without reflection.
		/// </summary>
		public SystemGameSceneController Controller;
		public tk2dSpriteCollectionData Sprites;
		public tk2dUIItem Pause;
		public tk2dTextMesh Coins, KeyCounter, Countdown;
		public tk2dSprite[] Keys;
		public HeroSelectionControls Heroes;
		public ItemSelectionControls Items;
		public MessageBoxControls Messages;
		public NotificationControls Notifications;
		/// <summary>
		/// Pool is not passed through Set: it is added as a component on the HUD root, and tests
		/// compare its notifications with the one the notification controls show.
		/// </summary>
		public NotificationPoolData Pool;
		public WinModalControls Win;
		public LoseModalControls Lose;
		public RestartModalControls Restart;
		public ExitModalControls Exit;
	}

	// ---- builders ----

	// Loads a level of the pack with the HUD (and more, if given) added by the scene builder, steps a frame.
	public static LevelBuilder.Level Load(out Hud hud, Action<LevelBuilder.Level> more = null, string pack = "main", string[] map = null)
	{
		// A C# lambda cannot assign an out parameter, so the HUD built inside the builder's
		// callback goes through this local and is copied out once Load returns.
		Hud built = null;
		// Level index 0 of the chosen pack; AddHud runs before more, so a caller's extra setup
		// runs on a level that already carries the HUD.
		LevelBuilder.Level level = LevelBuilder.Load(l => { built = AddHud(l); if (more != null) more(l); }, pack, 0, map);
		hud = built;
		PlayerLoop.Step();
		return level;
	}

	// The HUD under the UI camera (which holds the tk2dUIManager), its panels and the level's modals, and the
	// options and store modal scenes that GameScene loads.
	public static Hud AddHud(LevelBuilder.Level level)
	{
		// Modal scenes are registered under the names ModalLoader derives from their ids, so
		// loading the options modal builds SceneFlowTests' options scene and loading the store
		// builds a bare modal from LoadedModal.
		Application.RegisterScene(ModalLoader.GetSceneNameFor(ModalId.Options), SceneFlowTests.BuildOptionsModal);
		Application.RegisterScene(ModalLoader.GetSceneNameFor(ModalId.Store), () => LoadedModal(ModalId.Store));
		// With a manager present, tk2dUIItem.IsTouchable also checks each item's layer against
		// raycastLayerMask; its default of -1 sets every bit, so every layer passes.
		level.UICamera.gameObject.AddComponent<tk2dUIManager>();

		Hud h = new Hud();
		Transform ui = level.Child("HUD", Vector2.zero, level.UICamera.transform).transform;
		// Sprite names the HUD switches between: each hero and its _on state, the normal and low
		// bar, the on and off message arrows, plus lootMacGuffinNone and macGuffinNull.
		List<string> names = new List<string> { "knight", "knight_on", "archer", "archer_on", "wizard", "wizard_on", "bar", "bar_low",
			"next_on", "next_off", "prev_on", "prev_off", "lootMacGuffinNone", "macGuffinNull" };
		// Every McGuffin icon and the icons of equipment in tiers 0 to 3 are added too, so the win
		// and lose summaries can resolve the icon of whatever was collected or unlocked.
		names.AddRange(MainEngine.MacGuffins.GetAllMacGuffins().Select(m => m.iconSpriteName));
		names.AddRange(Enumerable.Range(0, 4).SelectMany(t => MainEngine.Equipments.GetAllEquipmentForTier(t)).Select(e => e.iconSpriteName));
		h.Sprites = tk2dSpriteCollectionData.Create("HUDSprites", names.ToArray());

		// The controller sits on the HUD root, which is a child of the UI camera holding the
		// tk2dUIManager.
		SystemGameSceneController c = h.Controller = ui.gameObject.AddComponent<SystemGameSceneController>();
		// Each string is a field name on SystemGameSceneController set through LevelBuilder.Set,
		// so renaming a field there means renaming the string here.
		Set(c, "HUDSpriteCollection", h.Sprites);
		Set(c, "pauseButton", h.Pause = Button(ui, "Pause"));
		Set(c, "cheatsButton", Button(ui, "Cheats"));
		Set(c, "cheatsModal", Obj(ui, "CheatsModal").AddComponent<ModalData>());
		Set(c, "coinCounter", h.Coins = Text(ui, "Coins"));
		h.Keys = new[] { Sprite(ui, "Key1"), Sprite(ui, "Key2"), Sprite(ui, "Key3") };
		Set(c, "keyIcons", h.Keys);
		// One SystemBounce per key icon, built from the same array, so keyBounces[i] belongs to
		// keyIcons[i].
		Set(c, "keyBounces", h.Keys.Select(k => k.gameObject.AddComponent<SystemBounce>()).ToArray());
		Set(c, "keyCounter", h.KeyCounter = Text(ui, "KeyCount"));
		Set(c, "escapeText", Text(ui, "EscapeText"));
		Set(c, "escapeCountdown", h.Countdown = Text(ui, "Countdown"));
		// Health bars switch between bar and bar_low; the heroes test expects bar_low for the
		// archer at 20 health.
		Set(c, "healthDisplaySettings", new HealthDisplaySettings { spriteCollection = h.Sprites, normalSpriteName = "bar", lowSpriteName = "bar_low" });
		// Item counts reuse the health bar settings but name no low sprite, so only the normal bar
		// sprite is given for them.
		Set(c, "itemCountDisplaySettings", new HealthDisplaySettings { spriteCollection = h.Sprites, normalSpriteName = "bar" });

		// Hero buttons, unlike the other buttons, carry a tk2dSprite, which the tests read to see
		// which hero shows its _on sprite; each option's sprite names come from HeroOption.
		Set(c, "heroSelectionControls", h.Heroes = new HeroSelectionControls
		{
			buttonKnightOption = HeroButton(ui, "Knight"), buttonArcherOption = HeroButton(ui, "Archer"), buttonWizardOption = HeroButton(ui, "Wizard"),
			knightOption = HeroOption(ui, "knight"), archerOption = HeroOption(ui, "archer"), wizardOption = HeroOption(ui, "wizard"),
			optionsDisplayRoot = Obj(ui, "HeroOptions"),
		});
		// Options A, B and C map to the bomb, the healing potion and the invulnerability potion;
		// the items test presses them in that order.
		Set(c, "itemSelectionControls", h.Items = new ItemSelectionControls
		{
			buttonOptionA = Button(ui, "Bomb"), buttonOptionB = Button(ui, "Healing"), buttonOptionC = Button(ui, "Protection"),
			optionA = ItemOption(ui, ItemType.Bomb), optionB = ItemOption(ui, ItemType.HealingPotion), optionC = ItemOption(ui, ItemType.InvulnerabilityPotion),
			optionsDisplayRoot = Obj(ui, "ItemOptions"),
		});
		// The items test expects a single BombActiveData under the level root after the bomb
		// button is pressed, placed at the knight.
		Set(c, "bombPrefab", BombPrefab());

		// The message box root bounces; each arrow has both a button and a separate sprite, whose
		// on and off names are among the HUD sprites.
		GameObject box = Obj(ui, "MessageBox", typeof(SystemBounce));
		Set(c, "messageBox", h.Messages = new MessageBoxControls
		{
			root = box, messageLabel = Text(box.transform, "Message"), closeButton = Button(box.transform, "Close"),
			nextButton = Button(box.transform, "Next"), prevButton = Button(box.transform, "Prev"),
			nextSprite = Sprite(box.transform, "NextSprite"), prevSprite = Sprite(box.transform, "PrevSprite"),
			nextButtonOnSpriteName = "next_on", nextButtonOffSpriteName = "next_off", prevButtonOnSpriteName = "prev_on", prevButtonOffSpriteName = "prev_off",
		});
		// Both notifications live under this root and start inactive; the HUD test expects the
		// root active while one shows and inactive once both have passed.
		GameObject notifications = Obj(ui, "Notifications");
		Set(c, "notificationBox", h.Notifications = new NotificationControls { root = notifications });
		h.Pool = ui.gameObject.AddComponent<NotificationPoolData>();
		h.Pool.exitFoundNotification = Notification(notifications.transform, "ExitFound");
		h.Pool.macGuffinAvailableNotification = Notification(notifications.transform, "McGuffinAvailable");
		// The indicator manager shares its object with UIScreenIndicatorsData; its two prefabs are
		// built and registered by Indicator.
		SystemUIMapIndicatorManager manager = Obj(ui, "Indicators", typeof(UIScreenIndicatorsData)).AddComponent<SystemUIMapIndicatorManager>();
		manager.mcGuffinIndicatorPrefab = Indicator("McGuffinIndicator");
		manager.exitIndicatorPrefab = Indicator("ExitIndicator");

		// The win modal's Stash child holds nine slots, one per McGuffin id 100-102, 200-202 and
		// 300-302, each with its own count text.
		Transform win = Obj(ui, "WinModal").transform;
		Transform stash = Obj(win, "Stash").transform;
		// For example stashCount("201") makes Slot201 under the stash with a Count201 text child
		// and returns that text mesh.
		Func<string, tk2dTextMesh> stashCount = n => Text(Obj(stash, "Slot" + n).transform, "Count" + n);
		// The macGuffinCountX_Y field names must keep this pattern, because StashCounter finds
		// them by reflection from a McGuffin id.
		Set(c, "winModal", h.Win = new WinModalControls
		{
			modal = win.gameObject.AddComponent<ModalData>(), resultLabel = Text(win, "Result"),
			goldCollectedCounter = Text(win, "Gold"), gemsCollectedCounter = Text(win, "Gems"),
			collectedMacGuffin = McGuffinImage(win, h.Sprites), macGuffinGlow = Obj(win, "Glow"), macGuffinName = Text(win, "McGuffinName"),
			goldCollectedRoot = Obj(win, "GoldRoot"), gemsCollectedRoot = Obj(win, "GemsRoot"),
			goldParticleSystem = Obj(win, "GoldFx").AddComponent<ParticleSystem>(), gemParticleSystem = Obj(win, "GemFx").AddComponent<ParticleSystem>(),
			doubleGold = Obj(win, "DoubleGold"),
			macGuffinCount1_1 = stashCount("100"), macGuffinCount1_2 = stashCount("101"), macGuffinCount1_3 = stashCount("102"),
			macGuffinCount2_1 = stashCount("200"), macGuffinCount2_2 = stashCount("201"), macGuffinCount2_3 = stashCount("202"),
			macGuffinCount3_1 = stashCount("300"), macGuffinCount3_2 = stashCount("301"), macGuffinCount3_3 = stashCount("302"),
			nextLevelButton = Button(win, "NextLevel"), shareReplayButton = Button(win, "Share"), viewCollectionButton = Button(win, "ViewCollection"),
			macGuffinPanel = Obj(win, "CollectionPanel"), closePanelButton = Button(win, "ClosePanel"),
		});

		// The lose modal's first gear slot: a sprite on the HUD collection with a New child for
		// the newly-unlocked mark; the summary's further slots are read back through
		// allUnlockables.
		Transform lose = Obj(ui, "LoseModal").transform;
		ItemImageData unlockable = Obj(lose, "Unlockable", typeof(tk2dSprite)).AddComponent<ItemImageData>();
		(unlockable.icon = unlockable.GetComponent<tk2dSprite>()).Collection = h.Sprites;
		unlockable.newMark = Obj(unlockable.transform, "New");
		// resultLabel starts with a {0} placeholder, collectedMacGuffinOffset of 40 spaces the
		// McGuffin stacks, and maxUnlockableItems caps the gear row at 4, both checked by the
		// summary tests.
		Set(c, "loseModal", h.Lose = new LoseModalControls
		{
			modal = lose.gameObject.AddComponent<ModalData>(), resultLabel = Text(lose, "Result", "Lost in {0}"),
			nowAvailableLabel = Text(lose, "NowAvailable"), goldCollectedCounter = Text(lose, "Gold"), gemsCollectedCounter = Text(lose, "Gems"),
			firstCollectedMacGuffin = McGuffinImage(lose, h.Sprites), firstUnlockableItem = unlockable,
			collectedMacGuffinOffset = 40f, maxUnlockableItems = 4,
			endGameButton = Button(lose, "EndGame"), shareReplayButton = Button(lose, "Share"), leaderboardsButton = Button(lose, "Leaderboards"),
		});

		Transform restart = Obj(ui, "RestartModal").transform;
		// The total gems display is a UIButtonHelper whose label the losing test reads back
		// through its Text property.
		UIButtonHelper totalGems = Obj(restart, "TotalGems").AddComponent<UIButtonHelper>();
		totalGems.label = Text(totalGems.transform, "Label");
		Set(c, "restartModal", h.Restart = new RestartModalControls
		{
			modal = restart.gameObject.AddComponent<ModalData>(), gemCostLabel = Text(restart, "Cost"),
			acceptRestartButton = Button(restart, "Accept"), cancelRestartButton = Button(restart, "Cancel"), moreGemsButton = Button(restart, "MoreGems"),
			totalGemsLabel = totalGems,
		});

		// The exit modal's text is compared with the localized confirm_exit_message_nomacguffin
		// string when the leader reaches the exit without the McGuffin.
		Transform exit = Obj(ui, "ExitModal").transform;
		Set(c, "exitModal", h.Exit = new ExitModalControls
		{
			modal = exit.gameObject.AddComponent<ModalData>(), exitText = Text(exit, "Text"),
			acceptExitButton = Button(exit, "Accept"), cancelExitButton = Button(exit, "Cancel"),
		});
		return h;
	}

	// A modal scene's root: the modal with its loader.
	static ModalData LoadedModal(ModalId id)
	{
		// The store modal scene's content: a root named after the id holding the ModalData and a
		// ModalLoader pointed at it; the gem-less restart test finds it open as
		// level.Scene.StoreModal.
		GameObject root = new GameObject(id.ToString());
		ModalData modal = root.AddComponent<ModalData>();
		ModalLoader loader = root.AddComponent<ModalLoader>();
		Set(loader, "modalId", id);
		Set(loader, "modal", modal);
		return modal;
	}

	// The bomb: fuse, bone animation with its "Explode" clip, blast sphere and explosion effect.
	static BombActiveData BombPrefab()
	{
		// Built as a prefab and registered under the name Bomb; the same component is also given
		// to the controller as bombPrefab.
		GameObject go = Resources.NewPrefab("Bomb");
		BombActiveData bomb = go.AddComponent<BombActiveData>();
		GameObject body = Obj(go.transform, "Body");
		bomb.boneAnimation = body.AddComponent<BoneAnimation>();
		// Explode is a 2.5-second clip played once; the items test checks it is already playing
		// when the bomb is placed.
		bomb.boneAnimation.AddClip("Explode", 2.5f, WrapMode.Once);
		// The null-coalescing keeps any renderer the body already has and adds a MeshRenderer only
		// when it has none.
		bomb.animationRenderer = body.GetComponent<Renderer>() ?? body.AddComponent<MeshRenderer>();
		bomb.explosionEffect = Obj(go.transform, "Explosion").AddComponent<ParticleSystem>();
		// Neither playing on awake nor looping, the explosion effect stays idle until something
		// plays it.
		bomb.explosionEffect.playOnAwake = false;
		bomb.explosionEffect.loop = false;
		// The blast sphere has a radius of 48 units.
		go.AddComponent<SphereCollider>().radius = 48f;
		go.AddComponent<SystemBombActive>();
		Resources.RegisterPrefab("Bomb", go);
		return bomb;
	}

	static UIMapIndicatorData Indicator(string name)
	{
		// An indicator prefab: a sprite with a Pin child sprite as its pointerPin, registered
		// under its own name.
		GameObject go = Resources.NewPrefab(name);
		go.AddComponent<tk2dSprite>();
		UIMapIndicatorData indicator = go.AddComponent<UIMapIndicatorData>();
		indicator.pointerPin = Obj(go.transform, "Pin").AddComponent<tk2dSprite>();
		Resources.RegisterPrefab(name, go);
		return indicator;
	}

	static NotificationConfigurationData Notification(Transform parent, string name)
	{
		// Given an empty list of texts to localise, and inactive until the notification controls
		// show it.
		GameObject go = Obj(parent, name);
		NotificationConfigurationData notification = go.AddComponent<NotificationConfigurationData>();
		notification.textToLocalise = new tk2dTextMesh[0];
		go.SetActive(false);
		return notification;
	}

	static MacGuffinDescriptionData McGuffinImage(Transform parent, tk2dSpriteCollectionData sprites)
	{
		// A McGuffin image on the HUD sprite collection; its MacGuffinDescriptionData carries the
		// id that the lose summary test reads.
		GameObject go = Obj(parent, "McGuffin", typeof(tk2dSprite));
		go.GetComponent<tk2dSprite>().Collection = sprites;
		return go.AddComponent<MacGuffinDescriptionData>();
	}

	/// <summary>
	/// heroSelectedSpriteName is the hero name plus _on, e.g. knight_on, which AddHud lists among
	/// the HUD sprites.
	/// </summary>
	static HeroSelectionOption HeroOption(Transform parent, string hero) =>
		new HeroSelectionOption { heroSpriteName = hero, heroSelectedSpriteName = hero + "_on", healthDisplay = Bar(parent, hero + "Health") };
	/// <summary>
	/// The count bar is named from the enum value, e.g. BombCount for ItemType.Bomb.
	/// </summary>
	static ItemSelectionOption ItemOption(Transform parent, ItemType type) =>
		new ItemSelectionOption { itemType = type, countDisplay = Bar(parent, type + "Count") };
	/// <summary>
	/// A bar is a sliced sprite; the tests read its dimensions.x as the bar's width.
	/// </summary>
	static UnitHealthDisplay Bar(Transform parent, string name) => Obj(parent, name, typeof(tk2dSlicedSprite)).AddComponent<UnitHealthDisplay>();
	/// <summary>
	/// IsTouchable refuses an item whose collider is disabled, so turning off a button's
	/// BoxCollider makes Press fail on it.
	/// </summary>
	static tk2dUIItem HeroButton(Transform parent, string name) => Obj(parent, name, typeof(BoxCollider), typeof(tk2dSprite)).AddComponent<tk2dUIItem>();
	static tk2dUIItem Button(Transform parent, string name) => Obj(parent, name, typeof(BoxCollider)).AddComponent<tk2dUIItem>();
	static tk2dSprite Sprite(Transform parent, string name) => Obj(parent, name).AddComponent<tk2dSprite>();

	/// <summary>
	/// Text defaults to empty; only the lose result label is given a starting format string.
	/// </summary>
	static tk2dTextMesh Text(Transform parent, string name, string text = "")
	{
		tk2dTextMesh mesh = Obj(parent, name).AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	/// <summary>
	/// The components are passed to the GameObject constructor; the object is then parented and
	/// placed at its parent's origin, so every HUD part starts at local (0, 0, 0).
	/// </summary>
	static GameObject Obj(Transform parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>
	/// Set forwards to LevelBuilder.Set, which AddHud uses with field names as strings.
	/// </summary>
	static void Set(object target, string field, object value) => LevelBuilder.Set(target, field, value);
	static int SpriteId(Hud hud, string name) => hud.Sprites.GetSpriteIdByName(name);
	/// <summary>
	/// Posted counts the sound events posted under a name; Reported checks whether any progress was
	/// reported for an achievement's id.
	/// </summary>
	static int Posted(string name) => AkSoundEngine.PostedEvents.Count(e => e.Name == name);
	static bool Reported(Game.Progress.Achievement achievement) => Social.ReportedProgress.Any(p => p.Id == achievement.Id);

	// The leader steps into (or out of) the exit, as walking there would put him.
	static void MoveLeader(LevelBuilder.Level level, Vector2 position)
	{
		// Sets the leader's position directly instead of walking, then steps two frames before the
		// caller's assertions.
		level.Leader.transform.position = position;
		PlayerLoop.Step(2);
	}

	static void Press(tk2dUIItem button)
	{
		// SimulateClick returns false when the item is already pressed or not touchable; the
		// message names the button, and one frame follows so the click's effects apply.
		Assert.True(button.SimulateClick(), button.name + " is not touchable");
		PlayerLoop.Step();
	}

	// The win modal's stash counter of a McGuffin id (100 → macGuffinCount1_1 ... 302 → macGuffinCount3_3).
	static tk2dTextMesh StashCounter(WinModalControls win, int id) =>
		(tk2dTextMesh)typeof(WinModalControls).GetField("macGuffinCount" + (id / 100) + "_" + (id % 100 + 1)).GetValue(win);

	/// <summary>
	/// Escape is the back key; two frames are stepped before the caller checks which modal is open.
	/// </summary>
	static void PressBack()
	{
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Step();
		PlayerLoop.Step();
	}

	// The map with the exit moved into the heroes' room, three tiles right of the knight (seen through the fog).
	static string[] MapWithNearExit()
	{
		// A copy of the shared map, so the edit stays in this test: every E becomes '.', then
		// column 6 of row 20 becomes the only E.
		string[] map = (string[])LevelBuilder.Map.Clone();
		for (int row = 0; row < map.Length; row++)
			map[row] = map[row].Replace('E', '.');
		map[20] = map[20].Substring(0, 6) + "E" + map[20].Substring(7);
		return map;
	}

	// ---- jobs ----

	[Fact]
	public void HeroesPanelShowsHealthAndSwitchesTheLeaderUnlessRefused()
	{
		// At full health the knight's bar is at maxWidth and the knight button starts on
		// knight_on.
		LevelBuilder.Level level = Load(out Hud hud);
		UnitHealthDisplay knightBar = hud.Heroes.knightOption.healthDisplay, archerBar = hud.Heroes.archerOption.healthDisplay;
		Assert.Equal(knightBar.maxWidth, knightBar.bar.dimensions.x);
		Assert.Equal(SpriteId(hud, "knight_on"), hud.Heroes.buttonKnightOption.GetComponent<tk2dSprite>().spriteId);

		level.Archer.UnitStats.Health = 20f;
		PlayerLoop.Step();
		// 20 health is expected to give 20% of the range between minWidth and maxWidth, with the
		// bar switched to bar_low.
		Assert.Equal(archerBar.minWidth + (archerBar.maxWidth - archerBar.minWidth) * 0.2f, archerBar.bar.dimensions.x, 3);
		Assert.Equal(SpriteId(hud, "bar_low"), archerBar.bar.spriteId);

		Press(hud.Heroes.buttonArcherOption);
		// The leader change is not immediate; up to 30 frames are allowed for it.
		TestGame.StepUntil(() => level.Party.Leader == level.Archer, 30);
		Assert.Equal(SpriteId(hud, "archer_on"), hud.Heroes.buttonArcherOption.GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(SpriteId(hud, "knight"), hud.Heroes.buttonKnightOption.GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(1, Posted("Play_Character_Slect_Change_Character"));

		// A fallen hero cannot lead: the predicate refuses the press.
		level.Wizard.UnitStats.Health = 0f;
		Press(hud.Heroes.buttonWizardOption);
		PlayerLoop.Step(10);
		Assert.Same(level.Archer, level.Party.Leader);
		// The fallen wizard's health bar renderer is turned off.
		Assert.False(hud.Heroes.wizardOption.healthDisplay.bar.renderer.enabled);
	}

	[Fact]
	public void ItemsPanelPlacesABombHealsAndProtectsUsingTheInventory()
	{
		LevelBuilder.Level level = Load(out Hud hud);
		InventoryState inventory = MainEngine.PlayerProgress.InventoryState;
		// Two bombs, one healing and one invulnerability potion; the next frame lets the count
		// bars update.
		inventory.bombCount = 2;
		inventory.healingPotionCount = 1;
		inventory.invulnerabilityPotionCount = 1;
		PlayerLoop.Step();
		UnitHealthDisplay bombBar = hud.Items.optionA.countDisplay;
		// Two bombs are expected at two thirds of the bar's range, so a full bar stands for three.
		Assert.Equal(bombBar.minWidth + (bombBar.maxWidth - bombBar.minWidth) * 2f / 3f, bombBar.bar.dimensions.x, 3);

		Press(hud.Items.buttonOptionA);
		BombActiveData bomb = level.Root.GetComponentsInChildren<BombActiveData>().Single();
		// Compared in 2D only: the bomb lands at the knight's x and y.
		Assert.Equal((Vector2)level.Knight.transform.position, (Vector2)bomb.transform.position);
		Assert.True(bomb.fuseIsActive);
		Assert.Equal(MainEngine.ConsumableSettings.BombSettings.FuseDuration, bomb.fuseDuration);
		Assert.True(bomb.boneAnimation.IsPlaying("Explode"));
		Assert.Equal(1, inventory.bombCount);

		UnitStatsData knight = level.Knight.UnitStats;
		knight.Health = 30f;
		Press(hud.Items.buttonOptionB);
		// Healing adds HealingPower times max health, rounded, to the current 30.
		Assert.Equal(30f + Mathf.Round(knight.MaxHealth * MainEngine.ConsumableSettings.HealingPotionSettings.HealingPower), knight.Health);
		Assert.Equal(0, inventory.healingPotionCount);
		// None left: the predicate refuses the next one.
		knight.Health = 30f;
		Press(hud.Items.buttonOptionB);
		Assert.Equal(30f, knight.Health);

		Press(hud.Items.buttonOptionC);
		Assert.True(knight.IsInvulnerable);
		Assert.Equal(0, inventory.invulnerabilityPotionCount);
		// Stepping 0.1 s past the potion's Duration ends the invulnerability.
		PlayerLoop.StepSeconds(MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Duration + 0.1f);
		Assert.False(knight.IsInvulnerable);
	}

	[Fact]
	public void HudCountsCoinsKeysAndTheEscapeAndShowsMessagesAndNotifications()
	{
		LevelBuilder.Level level = Load(out Hud hud, map: MapWithNearExit());

		// Entering Exploring queues the McGuffin hint; the exit seen through the fog queues the exit notification.
		Assert.True(hud.Notifications.root.activeSelf);
		Assert.Same(hud.Pool.macGuffinAvailableNotification, hud.Notifications.currentNotification);
		Assert.True(level.Stats.IsExitDiscovered);
		// After 1.1 s the exit notification has replaced the McGuffin one, and after another 1.1 s
		// the notification root is hidden.
		PlayerLoop.StepSeconds(1.1f);
		Assert.Same(hud.Pool.exitFoundNotification, hud.Notifications.currentNotification);
		Assert.True(hud.Pool.exitFoundNotification.gameObject.activeSelf);
		PlayerLoop.StepSeconds(1.1f);
		Assert.False(hud.Notifications.root.activeSelf);

		// Seven coins logged; five frames later the counter reads 7 and is still scaled above 1.
		level.Stats.LogEvent(GameplayEventInt.CoinsCollected, 7);
		PlayerLoop.Step(5);
		Assert.Equal("7", hud.Coins.text);
		Assert.True(hud.Coins.transform.localScale.x > 1f);

		// With 2 keys the first two icons render and the numeric counter stays hidden.
		level.Stats.KeyCount = 2;
		Assert.Equal(new[] { true, true, false }, hud.Keys.Select(k => k.renderer.enabled));
		Assert.False(hud.KeyCounter.renderer.enabled);
		// Past three keys the display switches to one icon plus a number: 5 keys show only the
		// first icon and the text 5.
		level.Stats.KeyCount = 5;
		Assert.Equal(new[] { true, false, false }, hud.Keys.Select(k => k.renderer.enabled));
		Assert.True(hud.KeyCounter.renderer.enabled);
		Assert.Equal("5", hud.KeyCounter.text);

		Assert.False(hud.Countdown.renderer.enabled);
		// Discovering the McGuffin starts the escape countdown; after one second its text, parsed
		// with the invariant culture, should be about one second below escapeTime.
		level.McGuffin.IsDiscovered = true;
		PlayerLoop.StepSeconds(1f);
		Assert.True(hud.Countdown.renderer.enabled);
		float remaining = float.Parse(hud.Countdown.text, System.Globalization.CultureInfo.InvariantCulture);
		Assert.InRange(remaining, level.Info.escapeTime - 1.1f, level.Info.escapeTime - 0.9f);

		// Messages: the first is shown, the arrows page through them, close clears the log.
		hud.Controller.MessageLog.AppendMessage("first");
		hud.Controller.MessageLog.AppendMessage("second");
		PlayerLoop.Step();
		Assert.True(hud.Messages.root.activeSelf);
		Assert.Equal("first", hud.Messages.messageLabel.text);
		Assert.Equal(SpriteId(hud, "next_on"), hud.Messages.nextSprite.spriteId);
		Assert.Equal(SpriteId(hud, "prev_off"), hud.Messages.prevSprite.spriteId);
		// Next pages to the second message and lights the prev arrow.
		Press(hud.Messages.nextButton);
		Assert.Equal("second", hud.Messages.messageLabel.text);
		Assert.Equal(SpriteId(hud, "prev_on"), hud.Messages.prevSprite.spriteId);
		Press(hud.Messages.closeButton);
		Assert.False(hud.Messages.root.activeSelf);
		Assert.False(hud.Controller.MessageLog.IsDisplayingMessage);
	}

	[Fact]
	public void PauseBackKeyAndExitModalWhoseAcceptCompletesTheLevel()
	{
		LevelBuilder.Level level = Load(out Hud hud);
		ModalData options = level.Scene.OptionsModal;
		// Pause opens the options modal, and each back press after that toggles it: closed, open
		// again, then the third press.
		Press(hud.Pause);
		Assert.True(options.IsOpen);
		PressBack();
		Assert.False(options.IsOpen);
		PressBack();
		Assert.True(options.IsOpen);
		PressBack();

		// Reaching the exit without the McGuffin asks first; the back key declines.
		Vector2 start = level.Leader.transform.position;
		MoveLeader(level, level.Exit.transform.position);
		Assert.True(hud.Exit.modal.IsOpen);
		Assert.Equal(LocalizationManager.String("confirm_exit_message_nomacguffin"), hud.Exit.exitText.text);
		PressBack();
		Assert.False(hud.Exit.modal.IsOpen);
		Assert.Equal(LevelState.Exploring, level.State.LevelState);

		// Stepping off and back onto the exit reopens the modal; accepting it completes the level
		// even without the McGuffin and opens the win modal.
		MoveLeader(level, start);
		MoveLeader(level, level.Exit.transform.position);
		Press(hud.Exit.acceptExitButton);
		Assert.False(hud.Exit.modal.IsOpen);
		Assert.Equal(LevelState.LevelCompleted, level.State.LevelState);
		Assert.True(hud.Win.modal.IsOpen);
		// Three seconds on, the win modal names no McGuffin, in upper case.
		PlayerLoop.StepSeconds(3f);
		Assert.Equal(LocalizationManager.String("winpanel_nomacguffin").ToUpper(), hud.Win.macGuffinName.text);

		// No pausing once the level is over.
		Press(hud.Pause);
		// The press itself still succeeds, since the pause button stays touchable, but the options
		// modal does not open.
		Assert.False(options.IsOpen);
	}

	[Fact]
	public void WinningSummarizesDepositsStoresAndGoesToGamePreparation()
	{
		LevelBuilder.Level level = Load(out Hud hud);
		PlayerProgress progress = MainEngine.PlayerProgress;
		// Balances before the run, so the deposits can be checked as differences.
		int gold = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);
		int gems = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium);
		level.Stats.LogEvent(GameplayEventInt.CoinsCollected, 250);
		level.Stats.LogEvent(GameplayEventInt.GemsCollected, 3);
		// Only the archer is hurt: after the win the knight's stored health is expected at 100 and
		// the archer's at 40.
		level.Archer.UnitStats.Health = 40f;
		int id = level.McGuffin.GetComponent<MacGuffinDescriptionData>().id;

		level.McGuffin.IsDiscovered = true;
		// With the McGuffin found, reaching the exit completes the level within MoveLeader's two
		// frames, depositing gold and gems and recording progress before the summary counts up.
		MoveLeader(level, level.Exit.transform.position);
		Assert.Equal(LevelState.LevelCompleted, level.State.LevelState);
		Assert.True(hud.Win.modal.IsOpen);
		Assert.Equal(gold + 250, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		Assert.Equal(gems + 3, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
		Assert.Equal(1, progress.MacGuffins[id]);
		Assert.Equal(100f, progress.TankState.currentHealth);
		Assert.Equal(40f, progress.RangeState.currentHealth);
		// The expedition moves from level index 0 to 1 and keeps the 250 gold collected.
		Assert.Equal(1, progress.ExpeditionState.currentLevelIndex);
		Assert.Equal(250, progress.ExpeditionState.goldCollected);
		Assert.True(Reported(AchievementHelper.CollectCoins) && Reported(AchievementHelper.NoDamage));

		// The summary counts up from 0 in real time.
		Assert.Equal("0", hud.Win.goldCollectedCounter.text);
		PlayerLoop.StepSeconds(4f);
		Assert.Equal("+250", hud.Win.goldCollectedCounter.text);
		Assert.Equal("3", hud.Win.gemsCollectedCounter.text);
		Assert.False(hud.Win.doubleGold.activeSelf);
		Assert.True(hud.Win.collectedMacGuffin.gameObject.activeSelf);
		Assert.Equal(SpriteId(hud, MainEngine.MacGuffins.GetMacGuffin(id).iconSpriteName), hud.Win.collectedMacGuffin.GetComponent<tk2dSprite>().spriteId);
		// The name key is picked by id % 100: 100 gives knight_name, 101 archer_name, 102
		// mage_name.
		Assert.Equal(LocalizationManager.String(new[] { "knight_name", "archer_name", "mage_name" }[id % 100]).ToUpper() + "\nMACGUFFIN", hud.Win.macGuffinName.text);
		// StashCounter maps an id to a field: for 201, 201 / 100 = 2 and 201 % 100 + 1 = 2, giving
		// macGuffinCount2_2.
		Assert.Equal("1", StashCounter(hud.Win, id).text);

		Press(hud.Win.nextLevelButton);
		Assert.Equal(LoadingState.Loading, MainEngine.GamePreparationSceneData.LoadingState);
	}

	[Fact]
	public void LosingOffersAPaidRestartThatRefillsResumesAndReloads()
	{
		// A one-second escape time makes the escape run out soon after the McGuffin is found.
		LevelBuilder.Level level = Load(out Hud hud, l => l.Info.escapeTime = 1f);
		PlayerProgress progress = MainEngine.PlayerProgress;
		// With an expeditionCounter of 2 the restart is offered; the rules test shows a counter of
		// 1 going straight to the lose summary.
		progress.CompletionState.expeditionCounter = 2;
		// Adds the difference from the current premium balance so that it comes to 15.
		MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, 15 - MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
		// The tank is left nearly dead so the refill on restart shows.
		progress.TankState.currentHealth = 1f;

		// The escape runs out: the expedition ends at once and the restart is offered after a pause.
		level.McGuffin.IsDiscovered = true;
		TestGame.StepUntil(() => level.State.LevelState == LevelState.LevelFailed, 120);
		Assert.False(progress.ExpeditionState.HasStartedExpedition);
		Assert.True(Reported(AchievementHelper.DungeonDeath));
		// 2.3 seconds covers the pause before the restart modal opens.
		PlayerLoop.StepSeconds(2.3f);
		Assert.True(hud.Restart.modal.IsOpen);
		Assert.Equal(MainEngine.Prices.Premium_RestartLevel.ToString(), hud.Restart.gemCostLabel.text);
		Assert.Equal("15", hud.Restart.totalGemsLabel.Text);

		GameScene failed = level.Scene;
		Press(hud.Restart.acceptRestartButton);
		// Accepting charges Premium_RestartLevel gems, refills the tank to maxHealth and starts
		// the expedition again.
		Assert.Equal(15 - MainEngine.Prices.Premium_RestartLevel, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
		Assert.Equal(progress.TankState.maxHealth, progress.TankState.currentHealth);
		Assert.True(progress.ExpeditionState.HasStartedExpedition);
		// The button was released by the previous click, so SimulateClick failing here means it is
		// no longer touchable.
		Assert.False(hud.Restart.acceptRestartButton.SimulateClick());
		// The level reloads as a new GameScene; the old scene object then compares equal to null,
		// as a destroyed Unity object does.
		TestGame.StepUntil(() => level.Scene != failed && MainEngine.GameSceneData.IsActive && level.State.LevelState == LevelState.Exploring, 600);
		Assert.True(failed == null);
	}

	[Fact]
	public void DecliningTheRestartEndsTheExpeditionWithItsSummaryThenTeamSetup()
	{
		LevelBuilder.Level level = Load(out Hud hud);
		PlayerProgress progress = MainEngine.PlayerProgress;
		progress.CompletionState.expeditionCounter = 2;
		// Owned before: the gear 101 unlocks; collected on this expedition: two of 100, unlocking two more.
		progress.CollectedMacGuffin(101);
		progress.ExpeditionState.unlockableOnStart = MainEngine.Equipments.GetAllUnlockableEquipment().ToList();
		progress.ExpeditionState.macGuffinsCollected.Clear();
		progress.CollectedMacGuffin(100);
		progress.CollectedMacGuffin(100);

		// The level fails by setting its state directly rather than by playing.
		level.State.LevelState = LevelState.LevelFailed;
		PlayerLoop.StepSeconds(2.3f);
		Press(hud.Restart.cancelRestartButton);
		Assert.False(hud.Restart.modal.IsOpen);
		Assert.Equal(LevelState.ExpeditionOver, level.State.LevelState);
		Assert.True(hud.Lose.modal.IsOpen);
		Assert.True(Reported(AchievementHelper.Expeditions));

		// The summary reveals the McGuffins (one stack of two) and the gear now available, new ones marked.
		PlayerLoop.StepSeconds(3f);
		Assert.Equal(2, hud.Lose.collectedMacGuffinCount);
		Assert.All(hud.Lose.allCollectedMacGuffin.Take(2), m => Assert.True(m.id == 100 && m.gameObject.activeSelf));
		List<EquipmentData> unlockable = MainEngine.Equipments.GetAllUnlockableEquipment().ToList();
		// The gear row is the unlockable list capped at maxUnlockableItems; an item carries the
		// New mark when its unlock needs McGuffin 100.
		Assert.Equal(Math.Min(unlockable.Count, hud.Lose.maxUnlockableItems), hud.Lose.unlockableItemsCount);
		for (int i = 0; i < hud.Lose.unlockableItemsCount; i++)
		{
			ItemImageData item = hud.Lose.allUnlockables[i];
			Assert.True(item.gameObject.activeSelf);
			Assert.Equal(SpriteId(hud, unlockable[i].iconSpriteName), item.icon.spriteId);
			Assert.Equal(unlockable[i].unlock.ContainsKey(100), item.newMark.activeSelf);
		}
		Assert.True(hud.Lose.nowAvailableLabel.gameObject.activeSelf);

		Press(hud.Lose.endGameButton);
		Assert.Equal(LoadingState.Loading, MainEngine.TeamSetupSceneData.LoadingState);
	}

	// ---- rules ----

	[Fact]
	public void RestartIsRefusedWithoutGemsAndAFirstExpeditionEndsAtOnce()
	{
		LevelBuilder.Level level = Load(out Hud hud);
		MainEngine.PlayerProgress.CompletionState.expeditionCounter = 2;
		// Spending the whole premium balance leaves no gems, so accepting the restart opens the
		// store on its hard-currency tab and the expedition stays ended.
		MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
		level.State.LevelState = LevelState.LevelFailed;
		PlayerLoop.StepSeconds(2.3f);
		Press(hud.Restart.acceptRestartButton);
		Assert.True(level.Scene.StoreModal.IsOpen);
		Assert.Equal(StoreTabs.HardCurrency.ToString(), level.Scene.StoreModal.openingParam);
		Assert.False(MainEngine.PlayerProgress.ExpeditionState.HasStartedExpedition);

		// A second level is loaded in the same test; with expeditionCounter 1, failure skips the
		// restart offer and shows the lose summary at once.
		level = Load(out hud);
		MainEngine.PlayerProgress.CompletionState.expeditionCounter = 1;
		level.State.LevelState = LevelState.LevelFailed;
		PlayerLoop.StepSeconds(2.3f);
		Assert.False(hud.Restart.modal.IsOpen);
		Assert.Equal(LevelState.ExpeditionOver, level.State.LevelState);
		Assert.True(hud.Lose.modal.IsOpen);
	}

	[Fact]
	public void TheLoseSummaryStaysCentredWhenTheSceneIsShownAgain()
	{
		LevelBuilder.Level level = Load(out Hud hud);
		MainEngine.PlayerProgress.CompletionState.expeditionCounter = 1;
		// Two different McGuffins, 100 and 200, make two stacks in the summary.
		MainEngine.PlayerProgress.ExpeditionState.macGuffinsCollected.Clear();
		MainEngine.PlayerProgress.CollectedMacGuffin(100);
		MainEngine.PlayerProgress.CollectedMacGuffin(200);
		// The template's x before the summary lays out the stacks around it.
		float start = hud.Lose.firstCollectedMacGuffin.transform.position.x;
		level.State.LevelState = LevelState.LevelFailed;
		PlayerLoop.StepSeconds(3f);
		Func<float[]> positions = () => hud.Lose.allCollectedMacGuffin.Select(m => m.transform.position.x)
			.Concat(hud.Lose.allUnlockables.Select(u => u.transform.position.x)).ToArray();
		float[] shown = positions();
		// Two stacks 1.2 × 40 apart, centred on the template's place; the gear row is centred too.
		Assert.Equal(start - 24f, shown[0], 3);
		Assert.True(hud.Lose.unlockableItemsCount > 1);

		// The scene shown again (after help, say) syncs the summary once more, in the same places.
		MainEngine.GameSceneData.SetSceneActive(false);
		MainEngine.GameSceneData.SetSceneActive(true);
		Assert.Equal(shown, positions());
	}

	[Fact]
	public void DoubleCoinsDoublesTheDepositAndTheSummary()
	{
		LevelBuilder.Level level = Load(out Hud hud);
		// With double coins, 100 collected coins deposit 200, the summary shows +200 and the
		// doubleGold marker is active.
		MainEngine.CurrencyManager.HasDoubleCoins = true;
		int gold = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);
		level.Stats.LogEvent(GameplayEventInt.CoinsCollected, 100);
		level.McGuffin.IsDiscovered = true;
		MoveLeader(level, level.Exit.transform.position);
		Assert.Equal(gold + 200, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		PlayerLoop.StepSeconds(4f);
		Assert.Equal("+200", hud.Win.goldCollectedCounter.text);
		Assert.True(hud.Win.doubleGold.activeSelf);
	}

	[Fact]
	public void TheTutorialEndsItsExpeditionAndItsReplayGivesNoRewards()
	{
		// The tutorial pack's level is given a TutorialManagerData child.
		Action<LevelBuilder.Level> tutorial = l => l.Child("Tutorial", Vector2.zero).AddComponent<TutorialManagerData>();
		LevelBuilder.Level level = Load(out Hud hud, tutorial, "tutorial");
		PlayerProgress progress = MainEngine.PlayerProgress;
		int gold = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);
		level.Stats.LogEvent(GameplayEventInt.CoinsCollected, 50);
		level.McGuffin.IsDiscovered = true;
		MoveLeader(level, level.Exit.transform.position);
		Assert.True(hud.Win.modal.IsOpen);
		Assert.Equal(gold + 50, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		// The first tutorial run pays its 50 coins, marks the tutorial completed and rewarded, and
		// ends the expedition; next level then loads team setup, not game preparation.
		Assert.True(progress.CompletionState.isTutorialCompleted && progress.CompletionState.hasReceivedTutorialRewardsBefore);
		Assert.False(progress.ExpeditionState.HasStartedExpedition);
		Assert.True(Reported(AchievementHelper.Tutorial));
		Press(hud.Win.nextLevelButton);
		Assert.Equal(LoadingState.Loading, MainEngine.TeamSetupSceneData.LoadingState);
		Assert.Equal(LoadingState.Unloaded, MainEngine.GamePreparationSceneData.LoadingState);

		// Replayed after its rewards: no summary, no coins, on to team setup after two seconds.
		level = Load(out hud, tutorial, "tutorial");
		progress = MainEngine.PlayerProgress;
		// The flags are set after Load, so this run counts as a replay of an already rewarded
		// tutorial.
		progress.CompletionState.isTutorialCompleted = true;
		progress.CompletionState.hasReceivedTutorialRewardsBefore = true;
		gold = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard);
		level.Stats.LogEvent(GameplayEventInt.CoinsCollected, 50);
		level.McGuffin.IsDiscovered = true;
		MoveLeader(level, level.Exit.transform.position);
		Assert.False(hud.Win.modal.IsOpen);
		Assert.Equal(gold, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		Assert.False(progress.ExpeditionState.HasStartedExpedition);
		// At 1.9 seconds team setup has not started loading; it must start within 20 more frames.
		PlayerLoop.StepSeconds(1.9f);
		Assert.Equal(LoadingState.Unloaded, MainEngine.TeamSetupSceneData.LoadingState);
		TestGame.StepUntil(() => MainEngine.TeamSetupSceneData.LoadingState == LoadingState.Loading, 20);
	}
}

