/*
 * Exercises traps and other level objects in levels built by LevelBuilder. The tests cover plates
 * powering traps, fire damage, shooters, disarming, crate hits, chest and crate gold, keys and
 * doors, bombs opening secret passages, consumable pickups, level randomisation and in-level
 * tutorial steps. Load wraps LevelBuilder.Load and recreates the shared sprite collection before
 * the test's own build callback runs; Id reads sprite ids from that collection, so it only makes
 * sense after Load. Each test builds its objects with the small builders at the end, moves the
 * party with WalkTo, and then checks trap state, sprites, stats counters, inventory and posted
 * events.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Traps and level objects in a level built by LevelBuilder. The heroes carry, as their prefab would, a Rigidbody
// and a PickerData, so that pickups and achievement triggers know them. Map tiles used: the bottom-left room
// (x 1..7, y 1..7, and x 1..12 for y 8..10); the heroes start at (3, 3), (3, 2) and (3, 1).
public class TrapTests
{
	/// <summary>
	/// Recreated on every Load. Sprite assigns it to the objects and Id reads from it, so asserted
	/// sprite ids come from the same collection the objects use.
	/// </summary>
	static tk2dSpriteCollectionData sprites;

	[Fact]
	public void PressurePlatePowersItsTrapsWhichMoveUntilTheHeroStepsOff()
	{
		// These locals are assigned by the build callback, which runs inside Load.
		ServiceTrap spinner = null, blade = null, shooter = null, fire = null;
		TrapTriggerData plate = null;
		ParticleSystem flame = null;
		LevelBuilder.Level level = Load(l =>
		{
			// The spinner turns once every 1.5 s. The blade's track uses 32-unit tiles. The
			// shooter fires every 0.5 s toward a Range child four tiles to its right. The fire
			// burns and pauses 0.5 s each. All four hang on one plate that does not stay on.
			spinner = Trap(l, "Spinner", l.Tile(1, 6));
			spinner.gameObject.AddComponent<SpinningTrapData>().fullRotationTime = 1.5f;
			blade = Trap(l, "Blade", l.Tile(5, 9));
			blade.gameObject.AddComponent<SawbladeTrackTrapData>().tileWidth = 32f;
			shooter = Trap(l, "Shooter", l.Tile(1, 10));
			ProjectileTrapData projectiles = shooter.gameObject.AddComponent<ProjectileTrapData>();
			projectiles.attackMaxRangeDirection = l.Child("Range", l.Tile(5, 10), shooter.transform).transform;
			projectiles.projectilePrefab = Arrow();
			shooter.GetComponent<TimedTrapData>().timeInterval = 0.5f;
			fire = Trap(l, "Fire", l.Tile(1, 3));
			FireTrapData burns = fire.gameObject.AddComponent<FireTrapData>();
			burns.burnDuration = burns.pauseDuration = 0.5f;
			flame = Flame(l, fire);
			plate = Plate(l, l.Tile(6, 5), false, spinner, blade, shooter, fire);
		});
		Vector2 pointA = blade.transform.position;
		// The blade starts at point A, one tileWidth of 32 to the left of its tile.
		Assert.Equal(level.Tile(5, 9).x - 32f, pointA.x, 1);
		// One second passes with nobody on the plate.
		PlayerLoop.StepSeconds(1f);
		Assert.False(spinner.TrapState.isPowered);
		Assert.Equal(Id("off"), plate.GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(Quaternion.identity, spinner.transform.localRotation);

		WalkTo(level, level.Tile(6, 5), () => spinner.TrapState.isPowered);
		Assert.Equal(Id("on"), plate.GetComponent<tk2dSprite>().spriteId);
		Assert.All(new[] { spinner, blade, shooter, fire }, t => Assert.True(t.TrapState.isArmed && t.TrapState.isPowered && t.TrapData.shouldDoDamage));
		// The first arrow may take up to 120 frames.
		TestGame.StepUntil(() => level.Root.GetComponentInChildren<ProjectileData>() != null, 120);
		ProjectileData arrow = level.Root.GetComponentInChildren<ProjectileData>();
		Assert.Equal(AttackFaction.Traps, arrow.AttackDescription.AttackerFaction);
		// 128 is the range expected with the Range child placed four tiles to the right.
		Assert.Equal(128f, arrow.MovementRange, 1);
		// The fire goes off and then back on again; each 0.5 s phase gets up to 60 frames.
		TestGame.StepUntil(() => !fire.TrapData.shouldDoDamage && !flame.isPlaying, 60);
		TestGame.StepUntil(() => fire.TrapData.shouldDoDamage && flame.isPlaying, 60);
		Assert.NotEqual(0f, spinner.transform.localRotation.eulerAngles.z);
		// The blade must move more than 8 units along its track.
		Assert.True(blade.transform.position.x > pointA.x + 8f, "the blade did not move along its track");

		// The party walks to (2, 2) until the leader is below row 3, which takes the hero off the
		// plate.
		WalkTo(level, level.Tile(2, 2), () => level.Party.Leader.transform.position.y < level.Tile(0, 3).y);
		// Two seconds after leaving, everything is back at rest: the plate is off, the flame has
		// stopped, the spinner is level, the blade is at point A and no arrow is left.
		PlayerLoop.StepSeconds(2f);
		Assert.Equal(Id("off"), plate.GetComponent<tk2dSprite>().spriteId);
		Assert.False(flame.isPlaying);
		Assert.All(new[] { spinner, blade, shooter, fire }, t => Assert.False(t.TrapState.isArmed || t.TrapState.isPowered || t.TrapData.shouldDoDamage));
		Assert.Equal(Quaternion.identity, spinner.transform.localRotation);
		Assert.Equal(pointA, (Vector2)blade.transform.position);
		Assert.Null(level.Root.GetComponentInChildren<ProjectileData>());
	}

	[Fact]
	public void FireHurtsHeroesInsideOnlyOnceAStayOnPlateArmedIt()
	{
		ServiceTrap fire = null;
		TrapTriggerData plate = null;
		ParticleSystem flame = null;
		LevelBuilder.Level level = Load(l =>
		{
			// This fire has a 32-unit trigger and applies damage on trigger, and its plate stays
			// on once stepped on.
			fire = Trap(l, "Fire", l.Tile(6, 2));
			fire.gameObject.AddComponent<FireTrapData>();
			flame = Flame(l, fire);
			Box(fire.gameObject, 32f);
			fire.gameObject.AddComponent<SystemApplyDamageOnTrigger>();
			plate = Plate(l, l.Tile(2, 6), true, fire);
		});
		UnitStatsData knight = level.Knight.UnitStats;
		// The knight walks into the fire while it is still unpowered.
		WalkTo(level, level.Tile(6, 2), () => Near(level.Knight, level.Tile(6, 2)));
		PlayerLoop.StepSeconds(1.5f);
		// 1.5 s inside the unpowered fire do no damage and light no flame.
		Assert.Equal(100f, knight.Health);
		Assert.False(flame.isPlaying);

		// Stepping on the plate powers the fire and lights the flame.
		WalkTo(level, level.Tile(2, 6), () => fire.TrapState.isPowered);
		Assert.True(flame.isPlaying);
		WalkTo(level, level.Tile(6, 2), () => knight.Health < 100f);
		float afterEntry = knight.Health;
		// Another 2.5 s inside must keep lowering health, not only the first hit.
		PlayerLoop.StepSeconds(2.5f);
		Assert.True(knight.Health < afterEntry, "no repeated hits while inside");
		// The plate still reads on after the hero has left it, as triggerStayOn asks.
		Assert.Equal(Id("on"), plate.GetComponent<tk2dSprite>().spriteId);
		Assert.True(fire.TrapState.isArmed && fire.TrapState.isPowered);
	}

	[Fact]
	public void AnArmedShooterShootsOncePoweredAndStopsWhenDisarmedThoughStillPowered()
	{
		ServiceTrap shooter = null;
		LevelBuilder.Level level = Load(l =>
		{
			shooter = Trap(l, "Shooter", l.Tile(1, 10));
			ProjectileTrapData projectiles = shooter.gameObject.AddComponent<ProjectileTrapData>();
			projectiles.attackMaxRangeDirection = l.Child("Range", l.Tile(5, 10), shooter.transform).transform;
			projectiles.projectilePrefab = Arrow();
			shooter.GetComponent<TimedTrapData>().timeInterval = 0.5f;
		});
		Func<ProjectileData> arrow = () => level.Root.GetComponentInChildren<ProjectileData>();
		// The shooter is powered directly, with no plate.
		shooter.SetPoweredState(true);
		TestGame.StepUntil(() => arrow() != null, 120);
		// Disarming while still powered removes the arrow in flight, and no new one follows.
		shooter.SetArmState(false);
		TestGame.StepUntil(() => arrow() == null, 120);
		// PlayerLoop.Step runs as the loop's increment, so each of the 90 checks follows one more
		// frame.
		for (int i = 0; i < 90; i++, PlayerLoop.Step())
			Assert.Null(arrow());
	}

	[Fact]
	public void APlateStartsATrapThatHasNoActivationData()
	{
		ServiceTrap fire = null;
		ParticleSystem flame = null;
		LevelBuilder.Level level = Load(l =>
		{
			// Built by hand with no TrapActivationData and no FireTrapData, unlike the traps from
			// Trap.
			GameObject go = l.Child("Fire", l.Tile(1, 3));
			Sprite<tk2dAnimatedSprite>(go);
			go.AddComponent<TrapStatsData>();
			fire = go.AddComponent<ServiceTrap>();
			flame = Flame(l, fire);
			Plate(l, l.Tile(6, 5), true, fire);
		});
		// Before the plate is touched the flame is off.
		Assert.False(flame.isPlaying);
		WalkTo(level, level.Tile(6, 5), () => flame.isPlaying);
		Assert.True(fire.TrapData.shouldDoDamage);
	}

	[Fact]
	public void HitsLandingInTheStepThatBreaksACrateBreakItOnce()
	{
		DestructableData crate = null;
		LevelBuilder.Level level = Load(l => crate = Crate(l, l.Tile(6, 2)));
		// Three hits of 10 are queued before any frame runs, against a crate that needs 2.
		for (int i = 0; i < 3; i++)
			crate.GetComponent<AttackableData>().AddAttack(new AttackDescription(Vector2.up, 10f, AttackFaction.Allies, level.Knight.gameObject));
		// After two frames the broken count must be 1, not 2 or 3.
		PlayerLoop.Step(2);
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.CrateBroken));
	}

	[Fact]
	public void HeroWalksToAnUnpoweredTrapsDisarmPositionAndDisarmsIt()
	{
		ServiceTrap trap = null;
		// The trap starts armed but unpowered, and Interactable lets the hero target it.
		LevelBuilder.Level level = Load(l => Interactable(l, (trap = Trap(l, "Saw", l.Tile(6, 5))).gameObject));
		int disarmed = level.Stats.GetValue(GameplayEventInt.TrapDisarmed);
		// The tap is on the trap itself, yet the knight ends within 0.5 of the disarm position, 32
		// units to the left.
		WalkTo(level, trap.transform.position, () => !trap.TrapState.isArmed);
		Assert.True(Near(level.Knight, trap.DisarmPosition, 0.5f));
		// Disarming disables the ServiceTrap component and counts one TrapDisarmed.
		Assert.False(trap.enabled);
		Assert.Equal(Id("disarmed"), trap.GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(disarmed + 1, level.Stats.GetValue(GameplayEventInt.TrapDisarmed));
	}

	[Fact]
	public void OpenedChestAndBrokenCrateDropTheLevelsGoldForTheHeroesToPickUp()
	{
		ChestData chest = null;
		DestructableData crate = null;
		LevelBuilder.Level level = Load(l =>
		{
			// The treasure pool on the level root supplies the coin, gem and potion prefabs that
			// the sources drop.
			TreasurePoolData pool = l.Root.gameObject.AddComponent<TreasurePoolData>();
			pool.coinPilePrefab = Pickable(Resources.NewPrefab("Coins"));
			pool.gemPrefab = Pickable(Resources.NewPrefab("Gem"));
			pool.itemPrefabs = new[] { Consumable(Resources.NewPrefab("Potion"), ConsumableType.HealthPotion, 1).gameObject };
			chest = Chest(l, l.Tile(6, 6));
			crate = Crate(l, l.Tile(6, 2));
		});
		// The level's configured gold is all spread over the two sources.
		int gold = level.Scene.LevelConfiguration.TotalGoldDrop;
		Assert.True(gold > 0);
		Assert.Equal(gold, chest.GetComponent<TreasureDropData>().InitialGeneratedGoldCount + crate.GetComponent<TreasureDropData>().InitialGeneratedGoldCount);
		// Nothing is dropped before the chest opens.
		Assert.Empty(level.Root.GetComponentsInChildren<PickableData>());

		WalkTo(level, chest.transform.position, () => chest.IsOpen);
		Assert.Equal(Id("open"), chest.GetComponent<tk2dSprite>().spriteId);
		int dropped = level.Root.GetComponentsInChildren<PickableData>().Length;
		Assert.True(dropped > 0);
		// The hero breaks the crate by walking to it, after two hits.
		WalkTo(level, crate.transform.position, () => crate.hitsTaken >= 2);
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.CrateBroken));
		Assert.Equal(Id("broken"), crate.GetComponent<tk2dSprite>().spriteId);
		Assert.False(crate.GetComponent<AttackableData>().enabled);

		PickableData[] loot = level.Root.GetComponentsInChildren<PickableData>();
		// The crate adds loot on top of the chest's.
		Assert.True(loot.Length > dropped);
		int gems = loot.Count(p => p.name.StartsWith("Gem"));
		int potions = loot.Count(p => p.name.StartsWith("Potion"));
		// Loot picked up on the way to an earlier item is already destroyed, and Unity's null
		// check skips it. For the rest, each walk waits until that item disappears.
		foreach (PickableData pickable in loot)
			if (pickable != null) WalkTo(level, pickable.transform.position, () => pickable == null);
		// Picking up everything collects exactly the level's gold, and the gem and potion stats
		// match what was dropped.
		Assert.Equal(gold, level.Stats.CoinCount);
		Assert.Equal(gems, level.Stats.GetValue(GameplayEventInt.GemsCollected));
		Assert.Equal(potions, level.Stats.GetValue(GameplayEventInt.ConsumableCollected));
	}

	[Fact]
	public void LockedDoorStaysShutWithoutAKeyAndOpensWithAPickedOneWhichItUsesUp()
	{
		DoorData locked = null, unlocked = null;
		PickableData key = null;
		LevelBuilder.Level level = Load(l =>
		{
			// Fonts are added so the door's floating text can be shown.
			CombatTests.AddFonts(l);
			locked = Door(l, l.Tile(6, 8), DoorType.Locked);
			unlocked = Door(l, l.Tile(1, 9), DoorType.Unlocked);
			key = Pickable(l.Child("Key", l.Tile(1, 5))).GetComponent<PickableData>();
			key.gameObject.AddComponent<SystemKey>();
		});
		// Walking up to the locked door without a key leaves it shut, plays the door sound on it
		// and shows the Locked text.
		WalkTo(level, locked.transform.position, () => Near(level.Knight, locked.transform.position));
		Assert.False(locked.IsOpen);
		Assert.Contains(AkSoundEngine.PostedEvents, e => e.Name == "Play_Door" && e.Target == locked.gameObject);
		Assert.Contains("TitleFont:Locked", CombatTests.Texts(level));

		WalkTo(level, key.transform.position, () => key == null);
		Assert.Equal(1, level.Stats.KeyCount);
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.KeyCollected));
		// The key is used up: KeyCount goes back to 0 as the door opens.
		WalkTo(level, locked.transform.position, () => locked.IsOpen);
		Assert.Contains("TitleFont:The door opens", CombatTests.Texts(level));
		Assert.Equal(Id("open"), locked.GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(0, level.Stats.KeyCount);
		// The unlocked door opens with no key, and KeyUsed stays at 1.
		WalkTo(level, unlocked.transform.position, () => unlocked.IsOpen);
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.KeyUsed));
	}

	[Fact]
	public void BombHurtsWhatIsInRangeAndOpensASecretPassageWhoseFogBlockerLiftsWhileAHeroIsInside()
	{
		SecretPassageData secret = null;
		LevelBuilder.Level level = Load(l => secret = Secret(l, l.Tile(4, 5)));
		Assert.True(secret.IsAvailable && secret.closedPassageRoot.activeSelf && !secret.passageRoot.activeSelf);
		// The secret is counted as created once the level loads.
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.SecretsCreated));

		// One bat sits at (3, 5), next to the bomb at (3, 4) and the knight who starts at (3, 3).
		SystemBatSwarm swarm = CombatTests.Swarm(level, level.Tile(3, 5), 1, 0f);
		UnitStatsData bat = swarm.GetComponentInChildren<UnitStatsData>();
		float batHealth = bat.Health;
		BombActiveData bomb = Bomb(level, level.Tile(3, 4));
		// Half a second in, the fuse is still burning and the secret is shut.
		PlayerLoop.StepSeconds(0.5f);
		Assert.False(secret.IsOpen);
		TestGame.StepUntil(() => bomb == null, 300);
		// The knight, who starts at 100 health, ends at 50, and the bat loses half its health.
		Assert.Equal(50f, level.Knight.UnitStats.Health);
		Assert.Equal(batHealth / 2f, bat.Health);
		// The bat swarm is removed before the party walks.
		UnityEngine.Object.Destroy(swarm.gameObject);
		Assert.True(secret.IsOpen && secret.passageRoot.activeSelf && !secret.closedPassageRoot.activeSelf);
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.SecretsFound));
		// The fog blocker stays enabled while no hero is inside.
		Assert.True(secret.fogBlocker.enabled);

		// A hero entering turns the blocker off, and leaving for (2, 1) turns it back on.
		WalkTo(level, secret.transform.position, () => !secret.fogBlocker.enabled);
		WalkTo(level, level.Tile(2, 1), () => secret.fogBlocker.enabled);
	}

	[Fact]
	public void PickedConsumablesFillTheInventoryUpToCapacity()
	{
		ConsumableDropData bombs = null, potion = null;
		InventoryState inventory = null;
		LevelBuilder.Level level = Load(l =>
		{
			inventory = MainEngine.PlayerProgress.InventoryState;
			// The inventory starts with 2 bombs and no potion; the drops hold 3 bombs and 1
			// potion.
			inventory.bombCount = 2;
			inventory.healingPotionCount = 0;
			bombs = Consumable(l.Child("Bombs", l.Tile(6, 3)), ConsumableType.Bomb, 3);
			potion = Consumable(l.Child("Potion", l.Tile(6, 6)), ConsumableType.HealthPotion, 1);
		});
		WalkTo(level, bombs.transform.position, () => bombs == null);
		// 2 plus 3 would make 5, but the inventory stops at 3 bombs.
		Assert.Equal(3, inventory.bombCount);
		WalkTo(level, potion.transform.position, () => potion == null);
		Assert.Equal(1, inventory.healingPotionCount);
		// ConsumableCollected counts the full drop quantities, 3 bombs plus 1 potion, even though
		// only one bomb fit.
		Assert.Equal(4, level.Stats.GetValue(GameplayEventInt.ConsumableCollected));
	}

	[Fact]
	public void LevelSetUpKeepsDrawnOrForcedObjectsPlacesTreasuresAndLinksOneTeleportTarget()
	{
		MonsterData[] monsters = new MonsterData[3];
		TrapRandomizerData[] traps = new TrapRandomizerData[3];
		TreasureData treasure = null;
		TeleportTrapData teleport = null;
		TeleportTargetData[] targets = new TeleportTargetData[2];
		GameObject[] linked = new GameObject[2];
		LevelBuilder.Load(l =>
		{
			for (int i = 0; i < 3; i++)
			{
				monsters[i] = l.Child("Monster" + i, l.Tile(10, 2)).AddComponent<MonsterData>();
				// Randomiser values are 1, 2 and 2, and only the third object is forced to spawn.
				monsters[i].monsterRandomizerValue = Math.Min(i + 1, 2);
				monsters[i].forceSpawning = i == 2;
				traps[i] = l.Child("Trap" + i, l.Tile(10, 3)).AddComponent<TrapRandomizerData>();
				traps[i].trapRandomizerValue = Math.Min(i + 1, 2);
				traps[i].forceSpawning = i == 2;
			}
			treasure = l.Child("Treasure", l.Tile(10, 5)).AddComponent<TreasureData>();
			treasure.treasures = new[] { Resources.NewPrefab("Gold") };
			teleport = l.Child("Teleport", l.Tile(5, 9)).AddComponent<TeleportTrapData>();
			for (int i = 0; i < 2; i++)
			{
				targets[i] = l.Child("Target" + i, l.Tile(1 + i, 7)).AddComponent<TeleportTargetData>();
				targets[i].linkedAccesibleObjects = new[] { linked[i] = l.Child("Linked" + i, l.Tile(1 + i, 6)) };
			}
			teleport.teleportPotentialLocations = targets;
		});
		// Exactly one of the first two survives the draw, and the forced one always stays.
		Assert.True((monsters[0] != null) != (monsters[1] != null) && monsters[2] != null);
		Assert.True((traps[0] != null) != (traps[1] != null) && traps[2] != null);
		Assert.True(monsters.All(m => m == null || m.selectedForSpawning || m.forceSpawning));
		// Exactly one Gold clone is placed under the treasure, within 46 units of it.
		Assert.Single(treasure.GetComponentsInChildren<Transform>(), t => t.name == "Gold(Clone)" && t.localPosition.magnitude <= 46f);
		TeleportTargetData kept = teleport.teleportLocation;
		Assert.True(kept != null && kept.isLinked);
		for (int i = 0; i < 2; i++)
			Assert.Equal(targets[i] == kept, targets[i] != null && linked[i] != null);
	}

	[Fact]
	public void TutorialStepsFollowTheChestCrateSecretItemPanelAndAchievementTrigger()
	{
		ChestData chest = null;
		DestructableData crate = null;
		TutorialManagerData manager = null;
		GameInterfaceTests.Hud hud = null;
		// Eight hints; the even-numbered ones start active.
		GameObject[] hints = new GameObject[8];
		GameObject itemStep = null;
		LevelBuilder.Level level = Load(l =>
		{
			hud = GameInterfaceTests.AddHud(l);
			MainEngine.PlayerProgress.InventoryState.healingPotionCount = 1;
			for (int i = 0; i < hints.Length; i++)
				(hints[i] = l.Child("Hint" + i, Vector2.zero)).SetActive(i % 2 == 0);
			manager = l.Child("Tutorial", Vector2.zero).AddComponent<TutorialManagerData>();
			manager.messageBox = l.Child("MessageBox", Vector2.zero, manager.transform);
			manager.messageLabel = l.Child("Label", Vector2.zero, manager.messageBox.transform).AddComponent<tk2dTextMesh>();
			manager.steps.Add(Step(l.Child("Intro", Vector2.zero), "intro", hints[0]));

			chest = Chest(l, l.Tile(5, 3));
			SystemChestStateTutorial chestHints = chest.gameObject.AddComponent<SystemChestStateTutorial>();
			chestHints.enableOnOpen = new[] { hints[1] };
			chestHints.disableOnOpen = new[] { hints[2] };
			crate = Crate(l, l.Tile(5, 6));
			SystemCrateStateTutorial crateHints = crate.gameObject.AddComponent<SystemCrateStateTutorial>();
			crateHints.enableOnBreak = new[] { hints[3] };
			crateHints.disableOnBreak = new[] { hints[4] };
			SecretPassageData secret = Secret(l, l.Tile(10, 9));
			Step(secret.gameObject, "secret", hints[5]);
			SystemSecretStateTutorial secretHints = secret.gameObject.AddComponent<SystemSecretStateTutorial>();
			// The secret's tutorial component toggles nothing itself; the secret's own step shows
			// hints[5].
			secretHints.enableOnOpen = secretHints.disableOnOpen = new GameObject[0];
			itemStep = l.Child("ItemStep", Vector2.zero);
			TutorialData potionStep = Step(itemStep, "potion", null);
			// This step displays nothing itself; on update it shows hints[7] and hides hints[6].
			potionStep.enableOnUpdate = new[] { hints[7] };
			potionStep.disableOnUpdate = new[] { hints[6] };
			// The step reacts to a healing potion being used from the HUD.
			itemStep.AddComponent<SystemItemGameInterfaceTutorialStep>().selectedItemType = ItemType.HealingPotion;
			Box(l.Child("AchievementArea", l.Tile(1, 1)), 24f).gameObject.AddComponent<SystemAchievementTrigger>();
		}, "tutorial");
		// One frame shows the intro step.
		PlayerLoop.Step();
		Assert.True(hints[0].activeSelf && !hints[5].activeSelf);

		WalkTo(level, chest.transform.position, () => chest.IsOpen);
		Assert.True(hints[1].activeSelf && !hints[2].activeSelf);
		WalkTo(level, crate.transform.position, () => crate.hitsTaken >= 2);
		Assert.True(hints[3].activeSelf && !hints[4].activeSelf);

		// The bomb at (10, 10) opens the secret at (10, 9), which brings up the secret step and
		// its message.
		BombActiveData bomb = Bomb(level, level.Tile(10, 10));
		TestGame.StepUntil(() => bomb == null, 300);
		Assert.True(hints[5].activeSelf && !hints[0].activeSelf && manager.messageBox.activeSelf);
		Assert.Equal(LocalizationManager.String("secret"), manager.messageLabel.text);

		// With one potion held, buttonOptionB uses it and fires the potion step.
		hud.Items.buttonOptionB.SimulateClick();
		Assert.True(hints[7].activeSelf && !hints[6].activeSelf);
		// A step that is gone no longer answers a potion.
		UnityEngine.Object.Destroy(itemStep);
		// Unity destroys objects at the end of the frame, so a frame is stepped before the step
		// counts as gone.
		PlayerLoop.Step();
		hints[7].SetActive(false);
		// The hint and the potion are reset so a second use can be told apart.
		MainEngine.PlayerProgress.InventoryState.healingPotionCount = 1;
		hud.Items.buttonOptionB.SimulateClick();
		Assert.False(hints[7].activeSelf);
		// Walking into the achievement area at (1, 1) reports the tutorial secret achievement.
		WalkTo(level, level.Tile(1, 1), () => Social.ReportedProgress.Any(p => p.Id == AchievementHelper.TutorialSecret.Id));
	}

	// ---- builders ----

	static LevelBuilder.Level Load(Action<LevelBuilder.Level> build, string pack = "main")
	{
		return LevelBuilder.Load(l =>
		{
			// The collection holds every sprite name the builders and asserts use.
			sprites = tk2dSpriteCollectionData.Create("Objects", "off", "on", "armed", "disarmed", "open", "broken");
			// Heroes get their components before build runs, so the test's objects see them as
			// they are created.
			foreach (ServiceAdventurerPartyMember hero in l.Heroes)
			{
				hero.gameObject.AddComponent<Rigidbody>();
				hero.gameObject.AddComponent<PickerData>();
			}
			build(l);
		}, pack);
	}

	static int Id(string sprite) { return sprites.GetSpriteIdByName(sprite); }

	static T Sprite<T>(GameObject go) where T : tk2dBaseSprite
	{
		T sprite = go.AddComponent<T>();
		sprite.Collection = sprites;
		return sprite;
	}

	static BoxCollider Box(GameObject go, float size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		// Every trigger box is 10 deep.
		box.size = new Vector3(size, size, 10f);
		box.isTrigger = true;
		return box;
	}

	static bool Near(Component c, Vector2 position, float range = 6f)
	{
		// The default reach is 6 units.
		return Vector2.Distance(c.transform.position, position) < range;
	}

	// Taps a point and steps until the condition holds.
	static void WalkTo(LevelBuilder.Level level, Vector2 position, Func<bool> until)
	{
		level.Tap(position);
		// WalkTo allows up to 900 frames, more than StepUntil's default of 600.
		TestGame.StepUntil(until, 900);
	}

	// A trap that starts armed and unpowered, disarmed from 32 units to its left.
	static ServiceTrap Trap(LevelBuilder.Level l, string name, Vector2 at)
	{
		GameObject go = l.Child(name, at);
		TrapActivationData state = go.AddComponent<TrapActivationData>();
		// The trap starts armed and in effect range, disarmed from 32 units to its left, with
		// damage 0.1.
		state.isArmed = true;
		state.inEffectRange = true;
		state.disarmPosition = l.Child("DisarmPosition", at - new Vector2(32f, 0f), go.transform).transform;
		Sprite<tk2dAnimatedSprite>(go);
		go.AddComponent<TrapStatsData>().damageValue = 0.1f;
		ServiceTrap trap = go.AddComponent<ServiceTrap>();
		trap.armedSpriteName = "armed";
		trap.disarmedSpriteName = "disarmed";
		return trap;
	}

	static ParticleSystem Flame(LevelBuilder.Level l, ServiceTrap fire)
	{
		ParticleSystem flame = l.Child("Flame", fire.transform.position, fire.transform).AddComponent<ParticleSystem>();
		// The flame does not play on creation, so a playing flame shows the trap started it.
		flame.playOnAwake = false;
		return flame;
	}

	static TrapTriggerData Plate(LevelBuilder.Level l, Vector2 at, bool stayOn, params ServiceTrap[] traps)
	{
		GameObject go = l.Child("Plate", at);
		// A 24-unit trigger box, starting on the off sprite.
		Box(go, 24f);
		Sprite<tk2dSprite>(go).spriteId = Id("off");
		TrapTriggerData plate = go.AddComponent<TrapTriggerData>();
		plate.trapsToActivate = traps;
		plate.spriteIDOn = "on";
		plate.spriteIDOff = "off";
		plate.triggerStayOn = stayOn;
		return plate;
	}

	static void Interactable(LevelBuilder.Level l, GameObject go)
	{
		go.AddComponent<InteractableData>();
		l.Child("Selector", go.transform.position, go.transform).AddComponent<SelectorData>();
	}

	// Loot or a key: picked by an adventurer touching its trigger.
	static GameObject Pickable(GameObject go)
	{
		go.AddComponent<PickerData>();
		go.AddComponent<PickableData>();
		Box(go, 8f);
		return go;
	}

	static ConsumableDropData Consumable(GameObject go, ConsumableType type, int quantity)
	{
		// A consumable is also an 8-unit pickable.
		Pickable(go);
		ConsumableDropData drop = go.AddComponent<ConsumableDropData>();
		drop.type = type;
		drop.quantity = quantity;
		go.AddComponent<SystemConsumableDrop>();
		return drop;
	}

	// A treasure source whose loot lands close by.
	static void Source(GameObject go, TreasuresCategory category)
	{
		TreasureDropData drop = go.AddComponent<TreasureDropData>();
		drop.treasureCategory = category;
		// Loot scatters within 20 units of its source.
		drop.scatterRange = 20;
	}

	static ChestData Chest(LevelBuilder.Level l, Vector2 at)
	{
		GameObject go = l.Child("Chest", at);
		Interactable(l, go);
		Sprite<tk2dSprite>(go);
		go.AddComponent<MovementData>();
		ChestData chest = go.AddComponent<ChestData>();
		chest.opennedSprite = "open";
		Source(go, TreasuresCategory.Chest);
		return chest;
	}

	static DestructableData Crate(LevelBuilder.Level l, Vector2 at)
	{
		GameObject go = l.Child("Crate", at);
		Interactable(l, go);
		Sprite<tk2dSprite>(go);
		AttackableData attackable = go.AddComponent<AttackableData>();
		attackable.faction = AttackFaction.Destructable;
		attackable.receptionRadius = 12f;
		DestructableData crate = go.AddComponent<DestructableData>();
		// Two hits break the crate.
		crate.hitsRequired = 2;
		crate.destroyedStateSpriteName = "broken";
		go.AddComponent<SystemDestructable>();
		Source(go, TreasuresCategory.Crate);
		return crate;
	}

	// A door opened by heroes stepping into its own trigger.
	static DoorData Door(LevelBuilder.Level l, Vector2 at, DoorType type)
	{
		GameObject go = l.Child(type + "Door", at);
		Box(go, 24f);
		go.AddComponent<TriggerData>();
		Sprite<tk2dSprite>(go);
		DoorData door = go.AddComponent<DoorData>();
		door.type = type;
		door.openSpriteName = "open";
		go.AddComponent<SystemDoor>();
		return door;
	}

	static SecretPassageData Secret(LevelBuilder.Level l, Vector2 at)
	{
		GameObject go = l.Child("Secret", at);
		Sprite<tk2dSprite>(go);
		Box(go, 32f);
		go.AddComponent<AttackableData>().faction = AttackFaction.Destructable;
		SecretPassageData secret = go.AddComponent<SecretPassageData>();
		secret.passageRoot = l.Child("Open", at, go.transform);
		secret.closedPassageRoot = l.Child("Closed", at, go.transform);
		secret.fogBlocker = l.Child("FogBlocker", at, go.transform).AddComponent<FogBlockerData>();
		go.AddComponent<SystemRevealSecretPassage>();
		return secret;
	}

	// A bomb set down with its fuse lit, as the items panel places one.
	static BombActiveData Bomb(LevelBuilder.Level l, Vector2 at)
	{
		GameObject go = l.Child("Bomb", at);
		// The bomb's sphere collider has radius 40.
		go.AddComponent<SphereCollider>().radius = 40f;
		BombActiveData bomb = go.AddComponent<BombActiveData>();
		bomb.animationRenderer = go.AddComponent<MeshRenderer>();
		bomb.boneAnimation = l.Child("Body", at, go.transform).AddComponent<SmoothMoves.BoneAnimation>();
		// The Explode clip lasts 1 s and plays once.
		bomb.boneAnimation.AddClip("Explode", 1f, WrapMode.Once);
		bomb.explosionEffect = l.Child("Explosion", at, go.transform).AddComponent<ParticleSystem>();
		bomb.explosionEffect.loop = false;
		// The explosion effect lasts 0.2 s.
		bomb.explosionEffect.duration = bomb.explosionEffect.startLifetime = 0.2f;
		bomb.fuseIsActive = true;
		go.AddComponent<SystemBombActive>();
		return bomb;
	}

	static TutorialData Step(GameObject go, string name, GameObject displayed)
	{
		TutorialData step = go.AddComponent<TutorialData>();
		// stepName and messageId are both the name, so the step's message is
		// LocalizationManager.String(name), as the tutorial test checks.
		step.stepName = step.messageId = name;
		// A null displayed object gives an empty array rather than a null entry.
		step.displayedObjects = displayed != null ? new[] { displayed } : new GameObject[0];
		return step;
	}

	static ProjectileData Arrow()
	{
		GameObject go = Resources.NewPrefab("Arrow");
		ProjectileData arrow = go.AddComponent<ProjectileData>();
		// Speed 300 is set through LevelBuilder.Set.
		LevelBuilder.Set(arrow, "speed", 300f);
		go.AddComponent<SphereCollider>().radius = 4f;
		go.AddComponent<SystemProjectile>();
		// The arrow is registered under the prefab name Arrow as well as returned.
		Resources.RegisterPrefab("Arrow", go);
		return arrow;
	}
}
