/*
 * Drives combat on real levels. Each case loads a level through Load, which first installs the
 * floating-text prefabs and then runs the case's own build callback. It then taps positions, steps
 * frames with PlayerLoop and TestGame.StepUntil, and checks health, animations, floating texts,
 * posted sound events and reported achievements. The static helpers below build what the game
 * would load from prefabs: Swarm wraps BatPrefab, which can carry StatusBarPrefab's bar, while
 * Projectile, Shooter, Shoot and Blast build or deliver attacks. Player progress and hero gear are
 * set inside the build callback; swarms can also be added afterwards. Results are read back
 * through small lookups over the level root and the static logs of AkSoundEngine and Social.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cerulean.ExtensionMethods;
using SmoothMoves;
using UnityEngine;
using Xunit;

// Combat and monsters on a level built by LevelBuilder: the heroes' attacks, the defence that resolves hits,
// death, the bat swarms and the monsters' strength, driven by touches and frames through the game's own systems.
// Heroes stand at tile (3, 3) (knight, the leader), (3, 2) and (3, 1); a bat swarm is added where a test needs one.
public class CombatTests
{
	/// <summary>
	/// A calm bat four tiles to the knight's right is tapped: he must close in, strike, and not
	/// strike again inside a second.
	/// </summary>
	[Fact]
	public void TheKnightWalksUpToATappedBatAndStrikesItOncePerAttackInterval()
	{
		SystemBatSwarm swarm = null;
		LevelBuilder.Level level = Load(l => swarm = Swarm(l, l.Tile(7, 3), 1));
		// The bat starts at 20 health, the value the waits below compare against.
		UnitStatsData bat = Stats(Bats(swarm)[0]);

		level.Tap(bat.transform.position);
		TestGame.StepUntil(() => bat.Health < 20f, 120);
		float health = bat.Health;
		// Being more than 32 units right of his start tile shows he walked towards the bat at (7,
		// 3) rather than striking from where he stood.
		Assert.True(level.Knight.transform.position.x > level.Tile(3, 3).x + 32f, "the knight did not walk up to the bat");
		// The bound is 40 plus the bat's 8-unit reception radius plus 4 more.
		Assert.InRange(Vector2.Distance(level.Knight.transform.position, bat.transform.position), 0f, 40f + 8f + 4f);
		Assert.True(level.Knight.AnimationData.UnitBoneAnimation.IsPlaying("Attack"));

		// Attack speed 1: no second strike before a second has passed.
		PlayerLoop.StepSeconds(0.9f);
		// Health is unchanged 0.9 s after the first strike: one attack per second leaves no room
		// for a second strike yet.
		Assert.Equal(health, bat.Health);
		// The second strike then comes within 12 more frames, so the interval is close to one
		// second and not much longer.
		TestGame.StepUntil(() => bat.Health < health, 12);
	}

	/// <summary>
	/// The archer, made leader and armed with two arrows per round, fires on the 0.2 s "projectile"
	/// trigger that Shooter adds to its Attack clip.
	/// </summary>
	[Fact]
	public void TheArchersArrowLeavesOnTheProjectileTriggerOfItsAttackAndItsRoundSplitsTheDamage()
	{
		SystemBatSwarm swarm = null;
		LevelBuilder.Level level = Load(l => { swarm = Swarm(l, l.Tile(7, 6), 1); Shooter(l.Archer, Projectile("Arrow", false), 2); });
		level.Archer.RequestLeaderState();
		UnitStatsData bat = Stats(Bats(swarm)[0]);

		level.Tap(bat.transform.position);
		TestGame.StepUntil(() => level.Archer.AnimationData.UnitBoneAnimation.IsPlaying("Attack"), 120);
		// The clip is playing but no arrow is out yet. The arrow appears only at the trigger, so
		// the wait below lands between 0.18 and 0.24 s.
		Assert.Null(Flying(level));
		float start = Time.time;
		TestGame.StepUntil(() => Flying(level) != null, 30);
		ProjectileData arrow = Flying(level);
		Assert.InRange(Time.time - start, 0.18f, 0.24f);
		Assert.Same(level.Archer.gameObject, arrow.AttackDescription.Attacker);
		Assert.Same(bat.GetComponent<AttackableData>(), arrow.AttackDescription.InitialTarget);
		// With two arrows per round, each carries a damage ratio of 0.5.
		Assert.Equal(0.5f, arrow.AttackDescription.DamageRatio);

		// Half of round(4 * 1.2625) is 3, critical on the calm bat; the arrow ends with its hit.
		TestGame.StepUntil(() => bat.Health < 20f, 60);
		// 3 times the critical factor 1.5 is 4.5, so 20 becomes 15.5.
		Assert.Equal(20f - 3f * 1.5f, bat.Health);
		PlayerLoop.Step(2);
		// Unity's overloaded == is true for a destroyed object; Assert.Null would see the C#
		// reference, which is still set.
		Assert.True(arrow == null);
		// The round of two ends with the second arrow: the archer drops the target.
		TestGame.StepUntil(() => level.Archer.AttackService.AttackTarget == null, 200);
		// The second arrow lands without the critical factor, for 3: 15.5 - 3 = 12.5.
		Assert.Equal(20f - 4.5f - 3f, bat.Health);
	}

	/// <summary>
	/// Mana regen is zeroed so the 50 mana set below is exactly what the shot can spend; magic
	/// power 10 feeds the explosion duration.
	/// </summary>
	[Fact]
	public void TheWizardsBoltIsChargedByManaAndExplodesOnTheBatForItsDuration()
	{
		SystemBatSwarm swarm = null;
		LevelBuilder.Level level = Load(l =>
		{
			swarm = Swarm(l, l.Tile(7, 6), 1);
			Shooter(l.Wizard, Projectile("Bolt", true), 0);
			LevelBuilder.Set(l.Wizard.GetComponent<UnitStatsData>(), "manaRegen", 0f);
			MainEngine.PlayerProgress.MagicState.magicPower = 10f;
		});
		level.Wizard.RequestLeaderState();
		level.Wizard.UnitStats.Mana = 50f;
		UnitStatsData bat = Stats(Bats(swarm)[0]);

		level.Tap(bat.transform.position);
		TestGame.StepUntil(() => Flying(level) != null, 200);
		ProjectileData bolt = Flying(level);
		// Half the mana charges (0.4 + 0.3)^1.35: the bolt's damage ratio, and its scale between 1 and 3.
		Assert.Equal(0f, level.Wizard.UnitStats.Mana);
		// 0.7 raised to 1.35 is about 0.6178.
		Assert.Equal(0.6178f, bolt.AttackDescription.DamageRatio, 3);
		// The scale runs from minScale 1 to maxScale 3 by that ratio: 1 + 2 × 0.6178 = 2.2356.
		Assert.Equal(2.2356f, bolt.Scale, 3);
		// A 0.5 s base plus 0.05 s per magic point: 0.5 + 0.05 × 10 = 1 s.
		Assert.Equal(0.5f + 0.05f * 10f, bolt.ExplosionDuration, 4);

		Vector2 from = bolt.transform.position;
		TestGame.StepUntil(() => bolt.State == ProjectileState.Exploding, 60);
		// At the explosion the bolt is nearer the bat than at launch, so it flew towards the bat
		// before exploding.
		Assert.True(Vector2.Distance(bolt.transform.position, bat.transform.position) < Vector2.Distance(from, bat.transform.position));
		float explodedAt = Time.time;
		// The first hit, critical on the calm bat: round(5.05 * 0.618) * 1.5; then the blast's ticks (ratio 0.5).
		TestGame.StepUntil(() => bat.Health < 20f, 10);
		Assert.Equal(20f - 4.5f, bat.Health);
		// The blast's half-ratio ticks take at least 2 more.
		TestGame.StepUntil(() => bat.Health <= 20f - 4.5f - 2f, 40);
		TestGame.StepUntil(() => bolt == null, 90);
		// The bolt is gone about when its 1 s explosion ends; the window allows for whole frames.
		Assert.InRange(Time.time - explodedAt, 0.95f, 1.1f);
	}

	/// <summary>
	/// Level index 3 has monster level 10. The knight gets an AdventurerAudioData with a hurt event
	/// so the hurt sound can be checked.
	/// </summary>
	[Fact]
	public void ABiteOnTheLeaderIsResolvedWithFloatingTextParticlesSoundAndAnimationAndHealingShows()
	{
		LevelBuilder.Level level = Load(l =>
		{
			Swarm(l, l.Tile(4, 3), 1);
			l.Knight.gameObject.AddComponent<AdventurerAudioData>().OnHurtEvent = "Play_Knight_Hurt";
		}, index: 3);
		UnitStatsData knight = level.Knight.UnitStats;

		// Monster level 10: the bat bites with 16 attack against no defence.
		TestGame.StepUntil(() => knight.Health < 100f, 120);
		// That bite comes out as 12 damage, taking him from 100 to 88.
		Assert.Equal(100f - 12f, knight.Health);
		// The hit shows its damage in HitFont.
		Assert.Contains("HitFont:12", Texts(level));
		Assert.False(level.Knight.UnitDefense.HitEffect.isStopped);
		// The impact switch is set to Enemy on the knight's GameObject.
		Assert.Contains(("Type_of_Impact", "Enemy", level.Knight.gameObject), AkSoundEngine.Switches);
		Assert.Contains(("Play_Knight_Hurt", level.Knight.gameObject), AkSoundEngine.PostedEvents);
		Assert.True(level.Knight.AnimationData.UnitBoneAnimation.IsPlaying("Hit"));
		Assert.True(AchievementHelper.DidTakeDamage);

		// Raising health directly is enough for the heal feedback: a text with a plus sign, the
		// heal effect and Play_Healing.
		knight.Health += 10f;
		Assert.Contains("HealFont:+10", Texts(level));
		Assert.True(level.Knight.UnitDefense.HealEffect.isPlaying);
		Assert.Contains(("Play_Healing", level.Knight.gameObject), AkSoundEngine.PostedEvents);
	}

	/// <summary>
	/// With one health the knight dies to the first bite. Attack 40 lets the archer, the next
	/// leader, kill the bat. A coin prefab and a single TreasurePoolData give the dead bat
	/// something to drop.
	/// </summary>
	[Fact]
	public void AKilledKnightHandsTheLeadToTheArcherWhoKillsTheBatThatDropsItsLootAndIsCounted()
	{
		SystemBatSwarm swarm = null;
		LevelBuilder.Level level = Load(l =>
		{
			swarm = Swarm(l, l.Tile(4, 3), 1);
			MainEngine.PlayerProgress.TankState.currentHealth = 1f;
			MainEngine.PlayerProgress.RangeState.attack = 40f;
			GameObject coins = Resources.NewPrefab("Coins");
			coins.AddComponent<PickableData>();
			l.Child("Treasure", Vector2.zero).AddComponent<TreasurePoolData>().coinPilePrefab = coins;
		});
		SystemBatAI bat = Bats(swarm)[0];

		TestGame.StepUntil(() => level.Knight.UnitStats.Health == 0f, 120);
		// A dead hero is deactivated, while his Death clip still reports playing.
		Assert.False(level.Knight.gameObject.activeSelf);
		Assert.True(level.Knight.AnimationData.UnitBoneAnimation.IsPlaying("Death"));
		Assert.Same(level.Archer, level.Leader);
		// Losing the knight alone leaves the level in Exploring.
		Assert.Equal(LevelState.Exploring, level.State.LevelState);
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.AdventurerKilled));
		Assert.Contains("monster_death", Reported());

		// The bat is tapped with the archer as leader.
		level.Tap(bat.transform.position);
		TestGame.StepUntil(() => Stats(bat).Health == 0f, 120);
		Assert.False(bat.gameObject.activeSelf);
		Assert.True(bat.GetComponent<UnitAnimationData>().UnitBoneAnimation.IsPlaying("Death"));
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.MonsterKilled));
		Assert.Equal(1, MainEngine.PlayerProgress.ExpeditionState.monstersKilled);
		// Assert.Subset checks that the three ids are among those reported, not that they are the
		// only ones.
		Assert.Subset(new HashSet<string>(Reported()), new HashSet<string> { "defeat_monsters", "first_monster_kill", "executioner" });
		// The only treasure source got the level's gold: its pile is dropped where the bat died.
		PickableData pile = level.Root.GetComponentInChildren<PickableData>();
		Assert.NotNull(pile);
		Assert.True(pile.doDrop);
	}

	/// <summary>
	/// Three bats at tile (3, 7), above the knight's column. At speed 1 they wander; when chasing
	/// they move at 2.
	/// </summary>
	[Fact]
	public void ASwarmsBatsWanderTillAHeroComesThenChaseAndBiteHimTogetherAndGoBackWhenHeRunsOff()
	{
		SystemBatSwarm swarm = null;
		LevelBuilder.Level level = Load(l => swarm = Swarm(l, l.Tile(3, 7), 3));
		SystemBatAI[] bats = Bats(swarm);
		Vector2 centre = swarm.transform.position;
		Assert.Equal(3, bats.Length);
		Assert.All(bats, b => Assert.Same(swarm, b.ParentRegion));
		// After a second of wandering none is angry and each has left the swarm centre.
		PlayerLoop.StepSeconds(1f);
		Assert.All(bats, b => Assert.False(b.IsAngry));
		Assert.All(bats, b => Assert.NotEqual(centre, (Vector2)b.transform.position));

		// The knight walks through the swarm: the first bat he comes near angers them all; they bite him.
		level.Tap(level.Tile(3, 9));
		TestGame.StepUntil(() => bats.All(b => b.IsAngry), 300);
		AttackableData knight = level.Knight.GetComponent<AttackableData>();
		// Each bat targets the knight's AttackableData, the component that attacks are aimed at.
		Assert.All(bats, b => Assert.Same(knight, b.GetComponent<ServiceUnitAttack>().AttackTarget));
		TestGame.StepUntil(() => level.Knight.UnitStats.Health < 100f, 300);

		// He runs off along the corridor: beyond their follow distance each lets him go and turns back to the centre.
		level.Tap(level.Tile(28, 9));
		// Each bat leaves this list at the first frame its target is cleared, so each one is
		// checked exactly once, at that moment.
		List<SystemBatAI> chasing = bats.ToList();
		TestGame.StepUntil(() =>
		{
			foreach (SystemBatAI bat in chasing.Where(b => b.GetComponent<ServiceUnitAttack>().AttackTarget == null).ToList())
			{
				float angle = bat.GetComponent<MovementData>().WanderAngle;
				Vector2 back = (centre - (Vector2)bat.transform.position).normalized;
				// A dot product above 0.85 keeps the wander heading within about 32 degrees of the
				// direction back to the centre.
				Assert.True(Vector2.Dot(back, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle))) > 0.85f, "a bat did not turn back");
				chasing.Remove(bat);
			}
			return chasing.Count == 0;
		}, 600);
		// Dropping the target and calming down are checked apart: the anger flags are read two
		// frames after the last bat lets go.
		PlayerLoop.Step(2);
		Assert.All(bats, b => Assert.False(b.IsAngry));
	}

	/// <summary>
	/// Index 2 picks the third main level. The bat carries a status bar so its health bar and
	/// difficulty look can be read.
	/// </summary>
	[Fact]
	public void ABatAppearingInAHarderLevelGetsItsTierStatsAndItsStatusBarShowsThemAgainstTheLeader()
	{
		// Main level 3 has monster level 6: the bat gets its tier of level 5.
		LevelBuilder.Level level = Load(index: 2);
		// Added after Load returns, with speed 0 so the bat stays put.
		SystemBatSwarm swarm = Swarm(level, level.Tile(5, 9), 1, 0f, StatusBarPrefab());
		UnitStatsData bat = Stats(Bats(swarm)[0]);
		// Health, max health, attack and defence of the level 5 tier.
		Assert.Equal(new[] { 45f, 45f, 9f, 3f }, new[] { bat.Health, bat.MaxHealth, bat.AttackPower, bat.Defense });
		Assert.Equal(5, bat.UnitLevel);
		// One monster created, for the single bat.
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.MonsterCreated));

		// 15 of 45 is a third, so the bar width becomes 8 + (80 - 8) / 3 = 32.
		bat.Health = 15f;
		PlayerLoop.Step(2);
		StatusBarData bar = bat.GetComponent<UnitDefenseData>().StatusBar;
		Assert.Equal(8f + 72f / 3f, bar.GetComponent<StatusBarHealthData>().HealthBarSprite.dimensions.x, 3);
		// The bat's mana bar is hidden.
		Assert.False(bar.GetComponent<StatusBarManaData>().ManaBarSprite.renderer.enabled);
		// Ten levels below the leader (level 15, estimated from his basic gear): normal, without an overlay.
		Assert.Equal(15, level.Leader.UnitStats.UnitLevel);
		// Sprite id 0 is the normal background in the collection that StatusBarPrefab builds.
		Assert.Equal(0, bar.StatusContainer.spriteId);
		// The overlay child is found by name; for a normal monster its renderer stays off.
		Assert.False(bar.GetComponentsInChildren<tk2dSprite>().First(s => s.name == "Overlay").renderer.enabled);
	}

	[Fact]
	public void DamageGrowsWithAttackOverDefenceWithinItsBoundsAndPercentagesAreClamped()
	{
		// CombatRules needs only a booted game, not a level.
		TestGame.Boot();
		CombatRules rules = MainEngine.CombatRules;
		Assert.Equal(25f, rules.ComputeDamage(30f, 20f));
		// Half of 25 is 12.5, which comes out as 13.
		Assert.Equal(13f, rules.ComputeDamage(30f, 20f, 0.5f));
		Assert.Equal(3f, rules.ComputeDamage(10f, 30f));
		Assert.Equal(1f, rules.ComputeDamage(4f, 0f));
		// Even overwhelming defence leaves a floor of 1.
		Assert.Equal(1f, rules.ComputeDamage(1f, 100f));
		Assert.Equal(273f, rules.ComputeDamage(200f, 0f));
		// 10 % of 250 is 25.
		Assert.Equal(25f, rules.ComputePercentageDamage(250f, 0.1f));
		// A share above 1 is capped at the whole 250.
		Assert.Equal(250f, rules.ComputePercentageDamage(250f, 3f));
		// A negative share still yields the floor of 1.
		Assert.Equal(1f, rules.ComputePercentageDamage(250f, -1f));
	}

	[Fact]
	public void ABlockStopsABlockableBiteButNotABombsBlast()
	{
		// Block chance 100 makes every bite blocked, so the Blocked text appears and the knight
		// keeps all his health.
		LevelBuilder.Level level = Load(l => { Swarm(l, l.Tile(4, 3), 1); MainEngine.PlayerProgress.TankState.blockChance = 100f; });
		TestGame.StepUntil(() => Texts(level).Contains("CombatStatusFont:Blocked"), 120);
		Assert.Equal(100f, level.Knight.UnitStats.Health);

		// A bomb-faction blast of 0.1 ignores blocking: 10 % of 100 max health leaves 90.
		level.Knight.GetComponent<AttackableData>().AddAttack(Blast(0.1f));
		PlayerLoop.Step(2);
		Assert.Equal(90f, level.Knight.UnitStats.Health);
	}

	[Fact]
	// The heroes keep the stats of their shipped gear (StartNewExpedition): the golden shield blocks 20 %, the basic
	// quiver makes a critical hit 1.5 times a plain one.
	public void HeroesInTheShippedGearBlockAndHitCriticallyHarderThanPlainly()
	{
		SystemBatSwarm calm = null;
		LevelBuilder.Level level = Load(l =>
		{
			CharacterSaveState knight = MainEngine.PlayerProgress.TankState;
			// Each uid's equipment goes into the knight's active slot indexed by its slotType.
			foreach (int uid in new[] { 1031, 1032, 1033 })
				knight.activeEquipment[(int)MainEngine.Equipments.GetEquipement(uid).slotType] = MainEngine.Equipments.GetEquipement(uid);
			MainEngine.PlayerProgress.StartNewExpedition("main");
			// One bat sits next to the knight to be blocked; a still bat at (7, 7) stays calm for
			// the critical hit.
			Swarm(l, l.Tile(4, 3), 1);
			calm = Swarm(l, l.Tile(7, 7), 1, 0f);
		});
		Assert.Equal(0.2f, level.Knight.UnitStats.BlockChance, 4);
		Assert.Equal(1.5f, level.Archer.UnitStats.CriticalMultiplier, 4);
		// A 20 % chance may need many bites, hence the 900-frame bound.
		TestGame.StepUntil(() => Texts(level).Contains("CombatStatusFont:Blocked"), 900);

		level.Archer.RequestLeaderState();
		UnitStatsData bat = Stats(Bats(calm)[0]);
		float full = bat.Health;
		level.Tap(calm.transform.position);
		TestGame.StepUntil(() => bat.Health < full, 120);
		// The plain hit is recomputed from the archer's own attack and the bat's defence, so the
		// check holds whatever the gear gives.
		float plain = MainEngine.CombatRules.ComputeDamage(level.Archer.UnitStats.AttackPower, bat.Defense);
		Assert.Equal(plain * 1.5f, full - bat.Health, 4);
		Assert.Contains("CombatStatusFont:Critical!", Texts(level));
	}

	[Fact]
	public void AHitOnACalmBatIsCriticalAndAngersItsWholeSwarmAtTheHitter()
	{
		SystemBatSwarm swarm = null;
		// Speed 0 keeps all three bats at the centre, so a tap there reaches one of them.
		LevelBuilder.Level level = Load(l => swarm = Swarm(l, l.Tile(7, 7), 3, 0f));
		level.Archer.RequestLeaderState();
		SystemBatAI[] bats = Bats(swarm);
		Assert.All(bats, b => Assert.False(b.IsAngry));

		level.Tap(swarm.transform.position);
		TestGame.StepUntil(() => bats.Any(b => Stats(b).Health < 20f), 120);
		// One bat took 5 × 1.5 = 7.5 and is at 12.5; the other two are untouched. Sorting makes
		// the order of bats irrelevant.
		Assert.Equal(new[] { 12.5f, 20f, 20f }, bats.Select(b => Stats(b).Health).OrderBy(h => h));
		Assert.Subset(new HashSet<string>(Texts(level)), new HashSet<string> { "CombatStatusFont:Critical!", "CriticalHitFont:7.5" });
		AttackableData archer = level.Archer.GetComponent<AttackableData>();
		// Though only one bat was hit, all three now target the archer.
		Assert.All(bats, b => { Assert.True(b.IsAngry); Assert.Same(archer, b.GetComponent<ServiceUnitAttack>().AttackTarget); });
	}

	[Fact]
	public void AnInvulnerableHeroAbsorbsHitsTillItsTimeRunsOut()
	{
		LevelBuilder.Level level = Load();
		UnitStatsData knight = level.Knight.UnitStats;
		AttackableData target = level.Knight.GetComponent<AttackableData>();
		// A one-second invulnerability window.
		knight.MakeInvulnerableFor(1f);
		PlayerLoop.Step(2);
		Assert.True(level.Knight.UnitDefense.InvulnerableEffect.isPlaying);
		Assert.Contains("Start_Protection", Events());

		// Two bomb blasts of 60% are absorbed; over 100 absorbed makes the hero invincible.
		target.AddAttack(Blast(0.6f));
		target.AddAttack(Blast(0.6f));
		PlayerLoop.Step(2);
		// Health stays at 100 while both blasts, 60 each on 100 max health, are counted as
		// absorbed.
		Assert.Equal(100f, knight.Health);
		Assert.Equal(120f, knight.AbsorbedInvulnerabilityDamage);
		Assert.Contains("CombatStatusFont:Protected", Texts(level));
		Assert.Subset(new HashSet<string>(Reported()), new HashSet<string> { "invincible", "perfect_plan" });

		// Once the second has passed, the effect stops and Stop_Protection is posted exactly once.
		PlayerLoop.StepSeconds(1f);
		Assert.False(knight.IsInvulnerable);
		Assert.False(level.Knight.UnitDefense.InvulnerableEffect.isPlaying);
		Assert.Single(Events(), "Stop_Protection");
		target.AddAttack(Blast(0.6f));
		PlayerLoop.Step(2);
		// The third blast lands: 100 - 60 = 40.
		Assert.Equal(40f, knight.Health);
	}

	[Fact]
	public void InTheTutorialAHeroThatCannotDieThereKeepsOneHealth()
	{
		// The flag is set on the knight's defence data in the tutorial pack.
		LevelBuilder.Level level = Load(l => LevelBuilder.Set(l.Knight.GetComponent<UnitDefenseData>(), "cantDieInTutorial", true), "tutorial");
		AttackableData target = level.Knight.GetComponent<AttackableData>();
		target.AddAttack(Blast(0.6f));
		target.AddAttack(Blast(0.6f));
		PlayerLoop.Step(2);
		Assert.Equal(1f, level.Knight.UnitStats.Health);
		// The first blast takes 60 and leaves 40; the second, also worth 60, is cut to 39 so that
		// one health is left.
		Assert.Subset(new HashSet<string>(Texts(level)), new HashSet<string> { "HitFont:60", "HitFont:39" });
		// The knight keeps the lead, so he is still counted as alive.
		Assert.Same(level.Knight, level.Leader);
	}

	[Fact]
	public void ProjectilesPassTheirOwnSideHitTheOtherAndStopAtWalls()
	{
		SystemBatSwarm swarm = null;
		ProjectileData arrow = null;
		// Speed 0 keeps the bat at tile (6, 3), between the monster arrow's start at (7, 3) and
		// the knight.
		LevelBuilder.Level level = Load(l => { swarm = Swarm(l, l.Tile(6, 3), 1, 0f); arrow = Projectile("Arrow", false); });
		UnitStatsData bat = Stats(Bats(swarm)[0]);
		Vector2 knight = level.Knight.transform.position;

		// A monster's arrow flies through the bat into the knight; the archer's from the knight into the bat.
		Shoot(level, arrow, level.Tile(7, 3), Vector2.left, AttackFaction.Monsters, bat.gameObject);
		Shoot(level, arrow, knight, Vector2.right, AttackFaction.Allies, level.Archer.gameObject);
		ProjectileData west = Shoot(level, arrow, knight, Vector2.left, AttackFaction.Allies, level.Archer.gameObject);
		// At speed 400, 0.6 s covers up to 240 units.
		PlayerLoop.StepSeconds(0.6f);
		// 10 attack power against the knight comes out as 5.
		Assert.Equal(95f, level.Knight.UnitStats.Health);
		// The bat was calm, so the archer's arrow is critical: 5 × 1.5 = 7.5.
		Assert.Equal(20f - 5f * 1.5f, bat.Health);
		// The westward arrow, with range to spare, ends at the wall 80 units away.
		Assert.True(west == null);
	}

	[Fact]
	public void EachTickOfATrapTheHeroStandsInTakesTheSameShareOfHisHealth()
	{
		LevelBuilder.Level level = Load(l => Spikes(l));
		List<float> hits = new List<float>();
		// OnHealthChanged passes the previous value, so each entry is one hit's damage.
		level.Knight.UnitStats.OnHealthChanged += (stats, previous) => hits.Add(previous - stats.Health);

		level.Tap(level.Tile(5, 3));
		TestGame.StepUntil(() => hits.Count >= 4, 120);
		// Every hit is 10, a tenth of a fixed 100. A tenth of the shrinking current health would
		// give 10, 9, 8.1 and so on.
		Assert.All(hits, hit => Assert.Equal(10f, hit));
	}

	[Fact]
	public void ATrapThatHitsOnlyWhileAHeroStaysHitsHimThere()
	{
		// Damage on entry is off, so only the repeated hits while he stays can bring health to 80,
		// which takes two of them.
		LevelBuilder.Level level = Load(l => Spikes(l).applyOnTriggerEnter = false);
		level.Tap(level.Tile(5, 3));
		TestGame.StepUntil(() => level.Knight.UnitStats.Health <= 80f, 120);
	}

	[Fact]
	public void AnExplosionThatAllowsOneTargetStillHitsTheUnitInItsArea()
	{
		SystemBatSwarm swarm = null;
		ProjectileData bolt = null;
		// Multiple targets are switched off; the speed 0 bat waits at (6, 3) in the bolt's path.
		LevelBuilder.Level level = Load(l => { swarm = Swarm(l, l.Tile(6, 3), 1, 0f); bolt = Projectile("Bolt", true); LevelBuilder.Set(bolt, "allowMultipleTargets", false); });
		int hits = 0;
		Stats(Bats(swarm)[0]).OnHealthChanged += (stats, previous) => hits++;
		ProjectileData shot = Shoot(level, bolt, level.Knight.transform.position, Vector2.right, AttackFaction.Allies, level.Archer.gameObject);
		// A 1 s explosion ticking every 0.3 s gives the first hit plus ticks at 0.3, 0.6 and 0.9
		// s. Three hits or more show the lone target is hit on each one.
		shot.ExplosionDuration = 1f;
		TestGame.StepUntil(() => shot == null, 200);
		Assert.True(hits >= 3, "the explosion hit " + hits + " times");
	}

	[Fact]
	public void AMonsterWithoutAnimationOrDefenceDataBitesACloseHeroOnceThoughItHasAProjectileAndTakesHits()
	{
		ServiceUnitAttack biter = null;
		LevelBuilder.Level level = Load(l =>
		{
			// A bare monster: attack data, attackable, defence system and attack service, but no
			// animation, defence data or movement.
			GameObject go = l.Child("Biter", l.Tile(4, 3));
			UnitAttackData attack = go.AddComponent<UnitAttackData>();
			attack.attackFaction = AttackFaction.Monsters;
			attack.isMeleeAttack = true;
			attack.projectilePrefab = Projectile("Arrow", false);
			go.AddComponent<AttackableData>().faction = AttackFaction.Monsters;
			go.AddComponent<SystemUnitDefense>();
			biter = go.AddComponent<ServiceUnitAttack>();
			// Gives 16 attack and 20 health through the object's UnitStatsData.
			foreach ((string field, float value) in new[] { ("attackPower", 16f), ("maxHealth", 20f), ("health", 20f) })
				LevelBuilder.Set(Stats(go.transform), field, value);
		});
		// The knight stands on the next tile, so the bite lands although a projectile prefab is
		// set.
		biter.Attack(level.Knight.GetComponent<AttackableData>());
		PlayerLoop.Step(2);
		// 16 attack against no defence, as a bat's bite.
		Assert.Equal(100f - 12f, level.Knight.UnitStats.Health);
		biter.GetComponent<AttackableData>().AddAttack(Blast(0.5f));
		PlayerLoop.Step(2);
		// Half of its 20 max health leaves 10.
		Assert.Equal(10f, Stats(biter).Health);
	}

	// Spikes on tile (5, 3) that hit a tenth of the health on entry and four times a second while a unit stays.
	static SystemApplyDamageOnTrigger Spikes(LevelBuilder.Level l)
	{
		GameObject trap = l.Child("Spikes", l.Tile(5, 3));
		// A 32 × 32 box covers the tile, 10 deep in z.
		trap.AddComponent<BoxCollider>().size = new Vector3(32f, 32f, 10f);
		TrapStatsData stats = trap.AddComponent<TrapStatsData>();
		// A share of health per hit: 0.1 of 100 is 10.
		stats.damageValue = 0.1f;
		stats.hitsPerSecond = 4f;
		return trap.AddComponent<SystemApplyDamageOnTrigger>();
	}

	// The level with floating-text prefabs.
	static LevelBuilder.Level Load(Action<LevelBuilder.Level> build = null, string pack = "main", int index = 0)
	{
		return LevelBuilder.Load(l =>
		{
			// Fonts go in before the caller's build, so anything set up there already finds the
			// prefabs.
			AddFonts(l);
			if (build != null) build(l);
		}, pack, index);
	}

	// Floating-text prefabs in the Fonts order, each named after its font.
	public static void AddFonts(LevelBuilder.Level l)
	{
		// One prefab per Fonts name, in declaration order, each with a text mesh for the floating
		// text.
		FloatingTextData[] fonts = Enum.GetNames(typeof(Fonts)).Select(n =>
		{
			GameObject go = Resources.NewPrefab(n);
			go.AddComponent<tk2dTextMesh>();
			return go.AddComponent<FloatingTextData>();
		}).ToArray();
		// Texts later strips "(Clone)" from instance names to get these font names back.
		LevelBuilder.Set(l.Root.GetComponentInChildren<GlobalFloatingText>(), "floatingTextPrefabs", fonts);
	}

	// A bat swarm of count bats at a position, as a level holds it: a trigger region with SystemBatSwarm and its bat
	// prefab (speed: wander speed per step, twice that when chasing). Call it in the build callback or afterwards.
	public static SystemBatSwarm Swarm(LevelBuilder.Level level, Vector2 position, int count, float speed = 1f, StatusBarData statusBar = null)
	{
		GameObject go = level.Child("BatSwarm", position);
		// Unity delays Awake and OnEnable of components added to an inactive GameObject until it
		// is activated. The swarm therefore first wakes with its region, prefab and count already
		// set.
		go.SetActive(false);
		BoxCollider region = go.AddComponent<BoxCollider>();
		region.isTrigger = true;
		// A 160 × 160 trigger region.
		region.size = new Vector3(160f, 160f, 10f);
		SystemBatSwarm swarm = go.AddComponent<SystemBatSwarm>();
		LevelBuilder.Set(swarm, "batPrefab", BatPrefab(speed, statusBar));
		LevelBuilder.Set(swarm, "batCount", count);
		go.SetActive(true);
		return swarm;
	}

	// A bat: 48-unit trigger body (heroes entering it anger the swarm), 16-unit melee bite, tier stats by "bat".
	static SystemBatAI BatPrefab(float speed, StatusBarData statusBar)
	{
		GameObject go = Resources.NewPrefab("Bat");
		BoneAnimation bones = Part<BoneAnimation>(go, "Body");
		// Four clips of 0.5 s each; only Idle loops.
		foreach (string clip in new[] { "Idle", "Attack", "Hit", "Death" })
			bones.AddClip(clip, 0.5f, clip == "Idle" ? WrapMode.Loop : WrapMode.Once);
		Part<SelectorData>(go, "Selector");
		go.AddComponent<UnitAnimationData>();
		go.AddComponent<InteractableData>();
		SphereCollider body = go.AddComponent<SphereCollider>();
		body.isTrigger = true;
		body.radius = 48f;
		UnitStatsData stats = go.AddComponent<UnitStatsData>();
		LevelBuilder.Set(stats, "monsterName", "bat");
		LevelBuilder.Set(stats, "attackSpeed", 1f);
		MovementData movement = go.AddComponent<MovementData>();
		foreach ((string field, object value) in new (string, object)[] { ("maxSteeringForce", 2f), ("mass", 1f), ("circleForwardDistance", 10f), ("cricleRadius", 10f), ("angleChange", 0.78f), ("collisionSize", new Vector2(16f, 16f)) })
			LevelBuilder.Set(movement, field, value);
		UnitAttackData attack = go.AddComponent<UnitAttackData>();
		attack.attackFaction = AttackFaction.Monsters;
		attack.isMeleeAttack = true;
		attack.attackRange = 16f;
		// Beyond 240 units a bat gives up its target, as the swarm case checks.
		attack.maxFollowDistance = 240f;
		AttackableData attackable = go.AddComponent<AttackableData>();
		attackable.faction = AttackFaction.Monsters;
		// The 8-unit reception radius that the knight's reach bound allows for.
		attackable.receptionRadius = 8f;
		UnitDefenseData defense = go.AddComponent<UnitDefenseData>();
		// Without a status bar the defence data keeps its defaults.
		if (statusBar != null)
		{
			LevelBuilder.Set(defense, "statusBarPrefab", statusBar);
			LevelBuilder.Set(defense, "statusBarParentTransform", go.transform);
		}
		go.AddComponent<SystemUnitDefense>();
		go.AddComponent<ServiceLevelCollisions>();
		// Marks the bat as a monster treasure source for drops.
		go.AddComponent<TreasureDropData>().treasureCategory = TreasuresCategory.Monster;
		SystemBatAI ai = go.AddComponent<SystemBatAI>();
		LevelBuilder.Set(ai, "wanderSpeed", speed);
		// Chasing runs at twice the wander speed; speed 0 freezes both.
		LevelBuilder.Set(ai, "attackSpeed", 2f * speed);
		return ai;
	}

	// A monster's status bar: container, health and mana bars (8 to 80 wide) and a difficulty overlay; sprite ids
	// 0-2 are the normal, hard and impossible backgrounds, 3-4 the hard and impossible overlays.
	static StatusBarData StatusBarPrefab()
	{
		GameObject go = Resources.NewPrefab("StatusBar");
		StatusBarData data = go.AddComponent<StatusBarData>();
		LevelBuilder.Set(data, "statusContainer", Part<tk2dSprite>(go, "Container"));
		StatusBarHealthData health = go.AddComponent<StatusBarHealthData>();
		LevelBuilder.Set(health, "healthBarSprite", Part<tk2dSlicedSprite>(go, "Health"));
		// An empty bar is 8 wide and a full one 80.
		LevelBuilder.Set(health, "minHealthBarWidth", 8);
		LevelBuilder.Set(health, "maxHealthBarWidth", 80);
		LevelBuilder.Set(go.AddComponent<StatusBarManaData>(), "manaBarSprite", Part<tk2dSlicedSprite>(go, "Mana"));
		StatusBarMonsterDifficultyData difficulty = go.AddComponent<StatusBarMonsterDifficultyData>();
		string[] names = { "normal", "hard", "impossible", "hardOverlay", "impossibleOverlay" };
		// Creates the collection with ids 0 to 4 in the order of names.
		LevelBuilder.Set(difficulty, "spriteCollection", tk2dSpriteCollectionData.Create("StatusBars", names));
		LevelBuilder.Set(difficulty, "monsterOverlaySprite", Part<tk2dSprite>(go, "Overlay"));
		// Level differences of 3 and 6 select the hard and impossible looks.
		LevelBuilder.Set(difficulty, "hardMonsterLevelDifference", 3);
		LevelBuilder.Set(difficulty, "impossibleMonsterLevelDifference", 6);
		// Builds each field name from a sprite name: "hard" gives hardMonsterBackgroundSpriteName,
		// "hardOverlay" gives hardMonsterOverlaySpriteName.
		foreach (string name in names)
			LevelBuilder.Set(difficulty, name.Replace("Overlay", "") + "Monster" + (name.EndsWith("Overlay") ? "Overlay" : "Background") + "SpriteName", name);
		go.AddComponent<SystemUnitStatusBar>();
		return data;
	}

	// A projectile prefab (speed 400); an exploding one is charged by a magic attack (scale 1 to 3, 0.5 s plus
	// 0.05 s per magic point), hits first at full ratio, then every 0.3 s at half while it grows to double size.
	static ProjectileData Projectile(string name, bool explodes)
	{
		GameObject go = Resources.NewPrefab(name);
		SphereCollider body = go.AddComponent<SphereCollider>();
		body.isTrigger = true;
		// A 6-unit trigger body.
		body.radius = 6f;
		ProjectileData data = go.AddComponent<ProjectileData>();
		LevelBuilder.Set(data, "speed", 400f);
		LevelBuilder.Set(data, "initialProjectileDirection", Vector3.right);
		// Only exploding projectiles get the explosion fields; the others keep their defaults.
		if (explodes)
			foreach ((string field, object value) in new (string, object)[] { ("explodesOnHit", true), ("allowMultipleTargets", true), ("minScale", 1f), ("maxScale", 3f),
				("explosionScale", 2f), ("minExplosionDuration", 0.5f), ("explositionDurationPerMP", 0.05f), ("explosionGrowthDuration", 0.25f),
				("explosionAttackInterval", 0.3f), ("explosionFirstHitDamageRatio", 1f), ("explosionOverTimeDamageRatio", 0.5f) })
				LevelBuilder.Set(data, field, value);
		go.AddComponent<SystemProjectile>();
		return data;
	}

	// Arms a hero with a projectile thrown on its attack clip's "projectile" trigger (0.2 s in), perRound per round.
	static void Shooter(ServiceAdventurerPartyMember hero, ProjectileData projectile, int perRound)
	{
		UnitAttackData attack = hero.GetComponent<UnitAttackData>();
		attack.projectilePrefab = projectile;
		attack.attackPerRounds = perRound;
		// Adds the "projectile" trigger 0.2 s into the hero's Attack clip.
		hero.GetComponentInChildren<BoneAnimation>().animation["Attack"].userTriggers.Add(new KeyValuePair<float, string>(0.2f, "projectile"));
	}

	// Throws a projectile as ServiceUnitAttack does: 10 attack power, range 1000.
	static ProjectileData Shoot(LevelBuilder.Level level, ProjectileData prefab, Vector2 from, Vector2 direction, AttackFaction faction, GameObject attacker)
	{
		// Parented under the level root so that Flying and Texts, which search there, find it.
		ProjectileData projectile = (ProjectileData)UnityEngine.Object.Instantiate(prefab);
		projectile.transform.parent = level.Root;
		// The faction decides which side the projectile passes and which it hits; the attacker is
		// recorded with it.
		projectile.AttackDescription = new AttackDescription(direction, 10f, faction, attacker);
		// With 1000 units of range, only a hit or a wall ends it within a short run.
		projectile.MovementRange = 1000f;
		projectile.transform.SetPosition2D(from);
		return projectile;
	}

	// A bomb's blast as SystemBombActive sends it: a share of the max health, not blockable.
	static AttackDescription Blast(float share)
	{
		// The share is a fraction of max health: 0.6 on 100 is 60.
		return new AttackDescription(Vector2.up, share, AttackFaction.Bomb) { IsPercentageBased = true };
	}

	static T Part<T>(GameObject parent, string name) where T : Component
	{
		// A bare child GameObject carrying just the requested component.
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Passing true includes inactive children, so a dead, deactivated bat is still returned.
	/// </summary>
	static SystemBatAI[] Bats(SystemBatSwarm swarm) { return swarm.GetComponentsInChildren<SystemBatAI>(true); }
	static UnitStatsData Stats(Component unit) { return unit.GetComponent<UnitStatsData>(); }
	/// <summary>
	/// The first ProjectileData under the root, or null when none is out.
	/// </summary>
	static ProjectileData Flying(LevelBuilder.Level level) { return level.Root.GetComponentInChildren<ProjectileData>(); }
	/// <summary>
	/// Only the names of the posted sound events.
	/// </summary>
	static IEnumerable<string> Events() { return AkSoundEngine.PostedEvents.Select(e => e.Name); }
	/// <summary>
	/// Only the ids of the reported achievement progress.
	/// </summary>
	static IEnumerable<string> Reported() { return Social.ReportedProgress.Select(p => p.Id); }

	// The floating texts showing, as "Font:text".
	public static List<string> Texts(LevelBuilder.Level level)
	{
		// Clones are named after their prefab plus "(Clone)"; stripping it leaves the font name,
		// as in "HitFont:12".
		return level.Root.GetComponentInChildren<GlobalFloatingText>().GetComponentsInChildren<FloatingTextData>()
			.Select(t => t.name.Replace("(Clone)", "") + ":" + t.Text).ToList();
	}
}
