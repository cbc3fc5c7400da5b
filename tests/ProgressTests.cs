/*
 * Boots the game on its shipped configuration and checks player progress, the wallet, MacGuffin
 * counts and achievements, gear stats and unlocks, level packs, version filtering and consumable
 * capacities. Persistence is tested with Restart, which saves the preferences and boots the engine
 * again on the same data folder. A value read after a restart must therefore have come back from
 * the saved progress. SavedProgress parses the stored progress so a test can check what was
 * written, and Gear looks up equipment by uid.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Configuration rules, player progress and the wallet (issue 5), run on the shipped configuration through
// MainEngine's PlayerProgress, CurrencyManager and Configuration.
public class ProgressTests
{
	// A new start on the same data folder: the preferences are on disk, the engine's statics are cleared as
	// TestGame.Start does, and the game boots again on the given folder.
	static void Restart(string dataFolder)
	{
		PlayerPrefs.Save();
		TestGame.Start();
		GamePlayer.Setup(dataFolder);
		Assert.True(GamePlayer.Boot(600), "the main menu did not become active after the restart");
	}

	static EquipmentData Gear(int uid) { return MainEngine.Equipments.GetEquipement(uid); }

	static JSONNode SavedProgress() { return JSON.Parse(PlayerPrefs.GetString("mgq_playerprogress")); }

	[Fact]
	public void FirstRunEquipsTheBasicGearAndANewStartReadsTheSavedProgressBack()
	{
		TestGame.Boot();
		PlayerProgress progress = MainEngine.PlayerProgress;
		// On a first run exactly the tier 0 gear is unlocked; both sides are sorted so their order
		// does not matter.
		Assert.Equal(MainEngine.Equipments.GetAllEquipmentForTier(0).Select(e => e.uid).OrderBy(u => u), progress.UnlockedEquipment.OrderBy(u => u));
		// Every class (3) and slot (4) starts with its basic gear equipped.
		for (int i = 0; i < 3; i++)
			for (int j = 0; j < 4; j++)
				Assert.Same(MainEngine.Equipments.GetBasicGearForClassAndSlot((HeroClass)i, (EquipmentSlot)j), progress.CharacterSaveStates[i].activeEquipment[j]);
		// The progress id is the device's unique identifier, and it is already in the saved
		// progress.
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, progress.UUID);
		Assert.Equal(progress.UUID, SavedProgress()["uuid"].Value);

		// Some play: an expedition, a MacGuffin, new gear worn, a wound, bombs, the tutorial done.
		progress.StartNewExpedition("main");
		progress.CollectedMacGuffin(100);
		progress.UnlockedEquipment.Add(1010);
		progress.TankState.activeEquipment[(int)EquipmentSlot.MainHand] = Gear(1010);
		progress.TankState.currentHealth = 7;
		progress.ExpeditionState.selectedHero = HeroClass.Magic;
		progress.CompletionState.isTutorialCompleted = true;
		progress.InventoryState.RefillBombCount();
		// The saved string is taken after the last change, so the restart below must read back
		// every change made above.
		string saved = PlayerPrefs.GetString("mgq_playerprogress");

		string dataFolder = TestGame.DataFolder;
		Restart(dataFolder);
		progress = MainEngine.PlayerProgress;
		Assert.Same(Gear(1010), progress.TankState.activeEquipment[(int)EquipmentSlot.MainHand]);
		// Attack 4 follows from gear 1010 being worn in the main hand.
		Assert.Equal(4f, progress.TankState.attack);
		Assert.Equal(7f, progress.TankState.currentHealth);
		Assert.Equal("Knight", progress.TankState.name);
		Assert.Contains(1010, progress.UnlockedEquipment);
		Assert.Equal(1, progress.MacGuffins[100]);
		Assert.Equal(new[] { 100 }, progress.ExpeditionState.macGuffinsCollected);
		Assert.True(progress.ExpeditionState.HasStartedExpedition);
		Assert.Equal(HeroClass.Magic, progress.ExpeditionState.selectedHero);
		Assert.True(progress.CompletionState.isTutorialCompleted);
		// The counter of 1 comes from the single StartNewExpedition call.
		Assert.Equal(1, progress.CompletionState.expeditionCounter);
		Assert.Equal(3, progress.InventoryState.bombCount);
		// Saving again writes exactly what was read.
		progress.Save();
		// Compared as strings, so any field lost or changed on the way through load and save fails
		// here.
		Assert.Equal(saved, PlayerPrefs.GetString("mgq_playerprogress"));

		// ClearProgress starts over, keeping only the tutorial rewards flag.
		progress.CompletionState.hasReceivedTutorialRewardsBefore = true;
		progress.ClearProgress();
		Assert.DoesNotContain(1010, progress.UnlockedEquipment);
		Assert.Empty(progress.MacGuffins);
		// The main hand is back to the basic sword, uid 1000.
		Assert.Same(Gear(1000), progress.TankState.activeEquipment[(int)EquipmentSlot.MainHand]);
		Assert.Equal(0, progress.CompletionState.expeditionCounter);
		Assert.True(progress.CompletionState.hasReceivedTutorialRewardsBefore);
		// ClearProgress also writes the cleared stock out: the saved bomb count is 0.
		Assert.Equal(0, SavedProgress()["inventoryState"]["bombCount"].AsInt);
	}

	[Fact]
	public void TheWalletAddsSpendsAndKeepsItsBalancesAndFlagsAcrossAStart()
	{
		TestGame.Boot();
		CurrencyManager wallet = MainEngine.CurrencyManager;
		// A fresh boot starts the wallet at 200 standard and 35 premium.
		Assert.Equal(200, wallet.GetCurrencyValue(CurrencyType.Standard));
		Assert.Equal(35, wallet.GetCurrencyValue(CurrencyType.Premium));
		wallet.AddCurrency(CurrencyType.Standard, 50);
		// SpendCurrency returns true when the balance covers the spend: premium goes 35 - 5 = 30,
		// and standard 200 + 50 = 250.
		Assert.True(wallet.SpendCurrency(CurrencyType.Premium, 5));
		// The coin doubler purchase sets both flags and saves.
		wallet.HasDoubleCoins = true;
		wallet.SkipAds = true;
		wallet.SaveValues();

		// Both balances and both flags must survive the restart.
		Restart(TestGame.DataFolder);
		wallet = MainEngine.CurrencyManager;
		Assert.Equal(250, wallet.GetCurrencyValue(CurrencyType.Standard));
		Assert.Equal(30, wallet.GetCurrencyValue(CurrencyType.Premium));
		Assert.True(wallet.HasDoubleCoins);
		Assert.True(wallet.SkipAds);

		// Ads start after ExpeditionsBeforeAds (3) expeditions, unless ads were bought off.
		wallet.SkipAds = false;
		// Ads stay off before each of three expedition starts and are on once the third has
		// started; turning SkipAds on switches them off again.
		for (int i = 0; i < 3; i++)
		{
			Assert.False(MainEngine.ShouldDisplayAds);
			MainEngine.PlayerProgress.StartNewExpedition("main");
		}
		Assert.True(MainEngine.ShouldDisplayAds);
		wallet.SkipAds = true;
		Assert.False(MainEngine.ShouldDisplayAds);
	}

	[Fact]
	public void ASpendBeyondTheBalanceIsRefusedAndChangesNothing()
	{
		TestGame.Boot();
		CurrencyManager wallet = MainEngine.CurrencyManager;
		// 201 is one more than the balance of 200, so the spend is refused, and no standard key is
		// written to the preferences.
		Assert.False(wallet.SpendCurrency(CurrencyType.Standard, 201));
		Assert.Equal(200, wallet.GetCurrencyValue(CurrencyType.Standard));
		Assert.False(PlayerPrefs.HasKey("Standard"));

		// Spending all 35 premium succeeds, and the next single unit is refused at 0; the -1
		// default would show that nothing was saved under the premium key.
		Assert.True(wallet.SpendCurrency(CurrencyType.Premium, 35));
		Assert.False(wallet.SpendCurrency(CurrencyType.Premium, 1));
		Assert.Equal(0, wallet.GetCurrencyValue(CurrencyType.Premium));
		Assert.Equal(0, PlayerPrefs.GetInt("Premium", -1));
	}

	[Fact]
	public void CollectedMacGuffinsAreCountedAndReportTheirTierAchievements()
	{
		TestGame.Boot();
		PlayerProgress progress = MainEngine.PlayerProgress;
		int before = Social.ReportedProgress.Count;
		// MacGuffin 100 is collected twice; the expedition's list keeps every collection in order,
		// repeats included.
		foreach (int id in new[] { 100, 200, 300, 100 })
			progress.CollectedMacGuffin(id);

		Assert.Equal(2, progress.MacGuffins[100]);
		Assert.Equal(1, progress.MacGuffins[300]);
		Assert.Equal(new[] { 100, 200, 300, 100 }, progress.ExpeditionState.macGuffinsCollected);
		// Each new MacGuffin reports its tier achievement at 100, and the collector value grows by
		// 100 / 9 with every collection, reaching 4 / 9 ≈ 44.4. The repeated 100 reports only the
		// collector value.
		var expected = new List<(string, double)>
		{
			("bronze_macguffin", 100.0), ("collector", 100.0 * 1 / 9),
			("silver_macguffin", 100.0), ("collector", 100.0 * 2 / 9),
			("gold_macguffin", 100.0), ("collector", 100.0 * 3 / 9),
			("collector", 100.0 * 4 / 9),
		};
		Assert.Equal(expected, Social.ReportedProgress.Skip(before));

		// Spending two of MacGuffin 100 leaves 0 of it.
		progress.SpendMacGuffin(100, 2);
		Assert.Equal(0, progress.MacGuffins[100]);

		// An unknown MacGuffin is logged and counts nowhere.
		int reports = Social.ReportedProgress.Count;
		// 999 is not in the configuration: the list stays at 4 entries and nothing is reported.
		progress.CollectedMacGuffin(999);
		Assert.False(progress.MacGuffins.ContainsKey(999));
		Assert.Equal(4, progress.ExpeditionState.macGuffinsCollected.Count);
		Assert.Equal(reports, Social.ReportedProgress.Count);
		Assert.Contains(Debug.Messages, m => m.StartsWith("[Error] Trying to collected a MacGuffin"));
	}

	[Fact]
	public void ExpeditionsStartWithOrWithoutTheStateAndEndAndResume()
	{
		TestGame.Boot();
		PlayerProgress progress = MainEngine.PlayerProgress;
		ExpeditionState expedition = progress.ExpeditionState;

		// Starting an expedition resets the heroes' names to the class defaults and their health
		// to 20, counts the start, and saves the pack and the started flag.
		progress.StartNewExpedition("tutorial");
		Assert.Equal(new[] { "Knight", "Archer", "Wizard" }, new[] { progress.TankState.name, progress.RangeState.name, progress.MagicState.name });
		Assert.Equal(20f, progress.TankState.currentHealth);
		Assert.Equal(1, progress.CompletionState.expeditionCounter);
		Assert.Equal("tutorial", SavedProgress()["expeditionState"]["currentLevelPack"].Value);
		Assert.True(SavedProgress()["expeditionState"]["hasStarted"].AsBool);

		// The tutorial's level is played: gold, kills and a wound; a hero is renamed.
		expedition.goldCollected = 40;
		expedition.monstersKilled = 3;
		progress.TankState.currentHealth = 5;
		progress.TankState.name = "Lancelot";

		// Going on to the main pack keeps what the tutorial gathered.
		progress.StartNewExpedition("main", true);
		Assert.Equal("main", expedition.currentLevelPack);
		Assert.Equal(40, expedition.goldCollected);
		Assert.Equal(5f, progress.TankState.currentHealth);
		Assert.Equal(1, progress.CompletionState.expeditionCounter);

		// The level scene reports in when it starts, behind the loading screen.
		expedition.currentLevelIndex = 2;
		// Creating a GameScene object and stepping one frame makes it MainEngine's game scene,
		// whose name the stats report.
		new GameObject("Caves-medium-1").AddComponent<GameScene>();
		PlayerLoop.Step();
		Dictionary<string, string> stats = progress.GetEndExpeditionStats(true);
		Assert.Equal(MainEngine.GameSceneData.SceneName, stats["Level Name"]);
		Assert.Equal("40", stats["Gold Collected"]);
		Assert.Equal("3", stats["Monsters Killed"]);
		// The level index is reported one-based: 2 is stored and "3" is reported. "Abandoned?"
		// echoes the argument true.
		Assert.Equal("3", stats["Level Index"]);
		Assert.Equal("1", stats["Expedition Count"]);
		Assert.Equal("True", stats["Abandoned?"]);

		expedition.EndExpedition();
		Assert.False(expedition.HasStartedExpedition);
		expedition.ResumeExpedition();
		Assert.True(expedition.HasStartedExpedition);

		// A new expedition starts afresh, with full health and the chosen name kept.
		progress.StartNewExpedition("main");
		Assert.Equal(0, expedition.goldCollected);
		Assert.Equal(0, expedition.currentLevelIndex);
		Assert.Equal(20f, progress.TankState.currentHealth);
		Assert.Equal("Lancelot", progress.TankState.name);
		Assert.Equal(2, progress.CompletionState.expeditionCounter);
	}

	[Fact]
	public void HeroStatsComeFromTheGearAndDriveTheCombatRules()
	{
		TestGame.Boot();
		EquipmentStore store = MainEngine.Equipments;
		CombatRules rules = MainEngine.CombatRules;
		CharacterSaveState knight = MainEngine.PlayerProgress.TankState;

		// Basic gear: sword attack 2, shield block 5, plate defense 2 + health 10, helm health 10 + defense 1.
		Assert.Equal(new[] { 2f, 3f, 20f, 5f, 0f }, new[] { knight.attack, knight.defense, knight.maxHealth, knight.blockChance, knight.criticalFactor });
		Assert.Equal(15, rules.ComputeEstimatedCharacterLevel(knight));

		knight.activeEquipment[(int)EquipmentSlot.MainHand] = store.GetEquipement(1020);
		// CalculateStats is called after the swap, so the stats reflect sword 1020: attack 6,
		// critical factor 20 and an estimated level of 20.
		knight.CalculateStats();
		Assert.Equal(new[] { 6f, 20f }, new[] { knight.attack, knight.criticalFactor });
		Assert.Equal(20, rules.ComputeEstimatedCharacterLevel(knight));
		// IsEquipped reflects what is worn now: 1020 is worn, and the basic sword 1000 no longer
		// is.
		Assert.True(store.IsEquipped(1020));
		Assert.False(store.IsEquipped(1000));

		Assert.Equal(3, store.HighestTier);
		Assert.Equal(16, store.GetAllEquipmentForClass(HeroClass.Tank).Count());
		Assert.Equal(12, store.GetAllEquipmentForSlot(EquipmentSlot.Head).Count());
		Assert.Equal(12, store.GetAllEquipmentForTier(3).Count());
		Assert.Equal(2021, store.GetAllEquipmentForClassInTierForSlot(HeroClass.Range, 2, EquipmentSlot.OffHand).Single().uid);
		Assert.All(store.GetBasicGearForClass(HeroClass.Magic), e => Assert.Equal(0, e.tier));

		// The bat of the main pack's last level (monster level 10) is the red tier; level 7 falls in tier 5.
		MonsterStats bat = MainEngine.Monsters.GetMonsterStats("bat");
		int offset = 0;
		// offset is passed by ref and written by the call: 0 for level 10, then 2 for level 7.
		MonsterTierStats red = bat.GetStatsForLevel(MainEngine.Levels.GetLevelConfiguration("main", 3).MonsterLevel, ref offset);
		Assert.Equal(new object[] { "bat_red", 16f, 7f, 0 }, new object[] { red.SpriteName, red.Attack, red.Defense, offset });
		Assert.Equal(45f, bat.GetStatsForLevel(7, ref offset).Health);
		Assert.Equal(2, offset);

		// The red bat bites the knight (attack above defense); the knight's weaker blow does the minimum.
		Assert.Equal(12f, rules.ComputeDamage(red.Attack, knight.defense));
		Assert.Equal(1f, rules.ComputeDamage(knight.attack, red.Defense));
		Assert.Equal(25f, rules.ComputePercentageDamage(250, 0.1f));
	}

	[Fact]
	public void GearUnlocksWithTheMacGuffinsOwnedOrWithGemsForOneMissing()
	{
		TestGame.Boot();
		PlayerProgress progress = MainEngine.PlayerProgress;
		EquipmentData basicSword = Gear(1000), ironSword = Gear(1010), goldenSword = Gear(1030);
		int missing;

		// Basic gear is unlocked from the start, and CanUnlock is false for gear already unlocked.
		Assert.True(basicSword.IsUnlocked());
		Assert.False(basicSword.CanUnlock());

		// Tier 1 needs one MacGuffin 100 and never unlocks with gems.
		Assert.False(ironSword.CanUnlock());
		// CanUnlockWithGems is refused for tier 1.
		Assert.False(ironSword.CanUnlockWithGems(out missing));
		progress.CollectedMacGuffin(100);
		Assert.True(ironSword.CanUnlock());
		// Unlocking is recorded by adding the uid to UnlockedEquipment; CanUnlock then turns
		// false.
		progress.UnlockedEquipment.Add(ironSword.uid);
		Assert.True(ironSword.IsUnlocked());
		Assert.False(ironSword.CanUnlock());

		// Tier 3 needs 300 x2 and 201 x1: two short in all is refused, one short may be bought with gems.
		progress.CollectedMacGuffin(300);
		// With one 300 held, the sword still lacks a 300 and a 201, two in all, so gems are
		// refused.
		Assert.False(goldenSword.CanUnlockWithGems(out missing));
		progress.CollectedMacGuffin(300);
		// With both 300s held only the 201 is missing, and the out parameter names it.
		Assert.True(goldenSword.CanUnlockWithGems(out missing));
		Assert.Equal(201, missing);
		Assert.False(goldenSword.CanUnlock());
		// Gear that can only be bought with gems is left out of the unlockable list and fails the
		// class-and-tier check.
		Assert.DoesNotContain(goldenSword, MainEngine.Equipments.GetUnlockableEquipmentForClass(HeroClass.Tank));
		Assert.False(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Tank, 3));

		progress.CollectedMacGuffin(201);
		Assert.True(goldenSword.CanUnlock());
		Assert.Contains(goldenSword, MainEngine.Equipments.GetUnlockableEquipmentForClass(HeroClass.Tank));
		Assert.True(MainEngine.Equipments.CanUnlockEquipmentForClassAndTier(HeroClass.Tank, 3));
	}

	[Fact]
	public void ALevelPackWrapsPastItsLastLevelWithTheLoopSettings()
	{
		TestGame.Boot();
		LevelStore levels = MainEngine.Levels;
		// Index 3 is the main pack's last level.
		LevelConfiguration last = levels.GetLevelConfiguration("main", 3);
		Assert.Equal(new object[] { "Caves-hard-1", 10, 300 }, new object[] { last.SceneName, last.MonsterLevel, last.TotalGoldDrop });

		// Index 5 is two past the last level, and its entry comes from the loop settings: its own
		// scene, monster level 12, gold 400, gem cap 2 and name.
		LevelConfiguration wrapped = levels.GetLevelConfiguration("main", 5);
		Assert.Equal(new object[] { "Caves-easy-2", 12, 400, 2, "DRIPPING HALLS" },
			new object[] { wrapped.SceneName, wrapped.MonsterLevel, wrapped.TotalGoldDrop, wrapped.MaxGemDrop, wrapped.LevelName });
		// The wrapped level's MacGuffin list 0, 1, 2 differs from level 1's list 2, 1, 0.
		Assert.Equal(new[] { 0, 1, 2 }, wrapped.MacGuffins);
		Assert.Equal(new[] { 2, 1, 0 }, levels.GetLevelConfiguration("main", 1).MacGuffins);

		// The tutorial pack is read past its levels as well: index 1 gives Tutorial-1 with monster
		// level 1 and 60 gold.
		LevelConfiguration tutorialAgain = levels.GetLevelConfiguration("tutorial", 1);
		Assert.Equal(new object[] { "Tutorial-1", 1, 60 }, new object[] { tutorialAgain.SceneName, tutorialAgain.MonsterLevel, tutorialAgain.TotalGoldDrop });
		Assert.Null(levels.GetLevelConfiguration("unknown", 0));

		LevelPack pack;
		int index;
		// Finds a scene's pack and index by its name: Caves-medium-1 is main's index 2.
		Assert.True(levels.FindLevelBySceneName("Caves-medium-1", out pack, out index));
		Assert.Equal("main", pack.Name);
		Assert.Equal(2, index);
	}

	[Fact]
	public void EntriesOutsideTheAppVersionRangeAreDropped()
	{
		TestGame.Boot();
		// The running version 1.0 is the reference for the ranges below.
		Assert.Equal("1.0", MainEngine.AppVersion.ToString());

		EquipmentStore equipment = new EquipmentStore();
		// Uid 1 needs at least 1.1 and uid 2 at most 0.9, so both are dropped. Uid 3's range of
		// 1.0 to 1.0.0 still keeps 1.0, uid 4's range of 0.9.5 to 1.10 contains it, and uid 5 has
		// no range.
		equipment.Load(JSON.Parse(@"[
			{""uid"": 1, ""tier"": 9, ""app_min_version"": ""1.1""},
			{""uid"": 2, ""tier"": 9, ""app_max_version"": ""0.9""},
			{""uid"": 3, ""tier"": 1, ""app_min_version"": ""1.0"", ""app_max_version"": ""1.0.0""},
			{""uid"": 4, ""tier"": 2, ""app_min_version"": ""0.9.5"", ""app_max_version"": ""1.10""},
			{""uid"": 5, ""tier"": 0}]"));
		Assert.Equal(new[] { 3, 4, 5 }, equipment.GetAllEquipment().Select(e => e.uid));
		// The dropped entries' tier 9 does not count, so the highest kept tier is 2.
		Assert.Equal(2, equipment.HighestTier);

		LevelStore levels = new LevelStore();
		// Level b needs 2.0 and is dropped, leaving pack p one level; pack q ends at 0.1 and is
		// dropped whole.
		levels.Load(JSON.Parse(@"[
			{""name"": ""p"", ""levels"": [
				{""scene"": ""a"", ""name_id"": ""level_caves_easy_1""},
				{""scene"": ""b"", ""name_id"": ""level_caves_easy_2"", ""app_min_version"": ""2.0""}]},
			{""name"": ""q"", ""app_max_version"": ""0.1"", ""levels"": []}]"));
		Assert.Equal(1, levels.GetLevelPack("p").LevelCount);
		Assert.Equal("a", levels.GetLevelConfiguration("p", 0).SceneName);
		Assert.Null(levels.GetLevelPack("q"));
	}

	[Fact]
	public void ConsumableRefillsStayWithinTheConfiguredCapacities()
	{
		TestGame.Boot();
		InventoryState inventory = MainEngine.PlayerProgress.InventoryState;
		// A fresh inventory can be refilled, and one healing refill reaches the capacity of 3.
		Assert.True(inventory.CanRefillHealingPotions());
		inventory.RefillHealingPotionCount();
		Assert.Equal(3, inventory.healingPotionCount);
		Assert.False(inventory.CanRefillHealingPotions());

		// Three single refills stop at the invulnerability capacity of 2.
		for (int i = 0; i < 3; i++)
			inventory.RefillOneInvulnerabilityPotion();
		Assert.Equal(2, inventory.invulnerabilityPotionCount);
		Assert.False(inventory.CanRefillInvulnerabilityPotions());
		// A single bomb still leaves room for more.
		inventory.RefillOneBomb();
		Assert.True(inventory.CanRefillBombs());

		// The saved inventory stores the invulnerability count under the key
		// invulnerabilityPotion.
		JSONNode saved = SavedProgress()["inventoryState"];
		Assert.Equal(new[] { 3, 2, 1 }, new[] { saved["healingPotionCount"].AsInt, saved["invulnerabilityPotion"].AsInt, saved["bombCount"].AsInt });

		// Saved stock is trimmed to the capacity in force and never negative.
		inventory.FromJSON(JSON.Parse(@"{""bombCount"": 9, ""healingPotionCount"": -2, ""invulnerabilityPotion"": 1}"));
		Assert.Equal(new[] { 3, 0, 1 }, new[] { inventory.bombCount, inventory.healingPotionCount, inventory.invulnerabilityPotionCount });
	}
}
