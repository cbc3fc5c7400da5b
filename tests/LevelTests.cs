/*
 * Runs whole levels built by LevelBuilder.Load and plays them through Tap and PlayerLoop frame
 * steps. The optional callback to Load adjusts the level before the assertions run: it can add
 * objects, move the McGuffin or exit, or change level info. Each test then reads the outcome from
 * the leader's state and intent components, the level state, the gameplay stats, the fog, the
 * camera and the posted sound events. The static helpers at the end build a chest, a touch
 * receiver and a map indicator prefab, walk the leader to a tile, and kill a hero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Level exploration on a level built by LevelBuilder (see its map): the start, touch control, the leader, fog,
// camera and the level state, driven by touches and frames through the game's own systems.
public class LevelTests
{
	[Fact]
	public void TheLevelOfTheExpeditionLoadsAndStartsExploring()
	{
		// Captured from the setup callback so the bat's stats can be read after the level has
		// applied its monster level.
		UnitStatsData bat = null;
		LevelBuilder.Level level = LevelBuilder.Load(l =>
		{
			bat = l.Child("Bat", l.Tile(22, 4)).AddComponent<UnitStatsData>();
			LevelBuilder.Set(bat, "monsterName", "bat");
			// The 5 set here does not last: the assertions below expect 20 health, so the level's
			// tier stats replace it.
			LevelBuilder.Set(bat, "maxHealth", 5f);
		});

		Assert.Equal("Caves-easy-1", Application.loadedLevelName);
		Assert.Same(level.Scene, MainEngine.GameSceneData.GameScene);
		Assert.Equal(LevelState.Exploring, level.State.LevelState);
		Assert.Contains("Start_Eploration_CAV", AkSoundEngine.PostedEvents.Select(e => e.Name));
		// The monster count of 1 is the bat added in the callback.
		Assert.Equal(3, level.Stats.GetValue(GameplayEventInt.StartingAdventurerCount));
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.MonsterCreated));
		// Main level 1 has monster level 1: the bat gets its tier 0 stats; the McGuffin is one of tier 1.
		Assert.Equal(20f, bat.Health);
		Assert.Equal(4f, bat.AttackPower);
		// The tier is looked up in MainEngine's McGuffin store through the object's id, not read
		// from the object.
		Assert.Equal(1, MainEngine.MacGuffins.GetMacGuffin(level.McGuffin.GetComponent<MacGuffinDescriptionData>().id).tier);
		Assert.Same(level.Knight, level.Leader);
		Assert.Same(level.Knight.transform, level.GameCamera.GetComponent<CameraFocusData>().Target);
		// The other two heroes start in Follow, so only the knight takes orders at the start.
		Assert.All(new[] { level.Archer, level.Wizard }, h => Assert.Equal(AdventurerState.Follow, h.GetComponent<AdventurerStateData>().State));

		// Only the leader's time counts.
		PlayerLoop.StepSeconds(0.5f);
		// Uses >= because StepSeconds may run a little past half a second; the archer is a
		// follower and must stay at exactly zero.
		Assert.True(level.Stats.ExploringTime >= 0.5f);
		Assert.True(level.Knight.UnitStats.TimeActive >= 0.5f);
		Assert.Equal(0f, level.Archer.UnitStats.TimeActive);
	}

	[Fact]
	public void ATouchOnTheGroundWalksTheLeaderThereAndTheFollowersFollow()
	{
		LevelBuilder.Level level = LevelBuilder.Load();

		// WalkTo returns once the knight is idle near tile (6,9); the extra second lets the
		// followers settle before their gaps are measured.
		WalkTo(level, 6, 9);
		PlayerLoop.StepSeconds(1f);

		Vector2 knight = level.Knight.transform.position, archer = level.Archer.transform.position, wizard = level.Wizard.transform.position;
		Assert.Equal(level.Tile(6, 9), knight);
		// The followers trail in a chain: the archer is 20 to 48 units from the knight and the
		// wizard 20 to 48 from the archer, while the wizard is more than 24 from the knight, so he
		// is not bunched beside the leader.
		Assert.InRange(Vector2.Distance(archer, knight), 20f, 48f);
		Assert.InRange(Vector2.Distance(wizard, archer), 20f, 48f);
		Assert.True(Vector2.Distance(wizard, knight) > 24f);
		Assert.Equal(AdventurerState.Idle, level.Knight.GetComponent<AdventurerStateData>().State);
	}

	[Fact]
	public void ATapBehindAWallWalksTheLeaderAroundIt()
	{
		LevelBuilder.Level level = LevelBuilder.Load();

		// A tile behind the wall at column 8 (rows 1 to 7): the path goes through the gap above it.
		level.Tap(level.Tile(11, 3));
		// After five frames the knight must already have left Idle for Moving.
		PlayerLoop.Step(5);
		Assert.Equal(AdventurerState.Moving, level.Knight.GetComponent<AdventurerStateData>().State);
		float highest = 0f;
		// Steps at most 600 frames until the knight is idle again, recording the highest y he
		// reached on the way.
		for (int i = 0; i < 600 && level.Knight.GetComponent<AdventurerStateData>().State != AdventurerState.Idle; i++)
		{
			PlayerLoop.Step();
			highest = Mathf.Max(highest, level.Knight.transform.position.y);
		}
		// The failure message carries the final position and the peak height, to show where the
		// walk stopped.
		Assert.True(Vector2.Distance(level.Knight.transform.position, level.Tile(11, 3)) <= 0.1f, level.Knight.transform.position + " " + highest);
		// 7 * 32 + 16 = 240; rising above it shows the knight went round through the gap rather
		// than straight at the wall.
		Assert.True(highest > 7 * 32 + 16);
	}

	[Fact]
	public void ATouchNearTheMcGuffinTakesItAndReachingTheExitCompletesTheLevel()
	{
		LevelBuilder.Level level = LevelBuilder.Load(l =>
		{
			// Both objects are moved near the start so the walks stay short.
			l.McGuffin.transform.position = l.Tile(6, 6);
			l.Exit.transform.position = l.Tile(10, 9);
		});
		int id = level.McGuffin.GetComponent<MacGuffinDescriptionData>().id;

		// Touching near the McGuffin starts the McGuffin interaction: the leader walks up and takes it.
		level.Tap(level.Tile(6, 6) + new Vector2(10f, -10f));
		PlayerLoop.Step(4);
		Assert.IsType<AdventurerMcGuffinInteraction>(level.Knight.GetComponent<AdventurerStateData>().CurrentInteraction);
		// The knight has up to 300 frames to reach the McGuffin, take it and switch the level to
		// Escaping.
		TestGame.StepUntil(() => level.State.LevelState == LevelState.Escaping, 300);

		Assert.False(level.McGuffin.gameObject.activeSelf);
		Assert.True(level.State.EscapeWasTriggered);
		// The timer starts at 30 seconds and may already have run down a little.
		Assert.InRange(level.State.EscapeTimeRemaining, 29.9f, 30f);
		Assert.All(level.Heroes, h => Assert.Equal(5f, h.Movement.MaxSpeed));
		Assert.Equal(id, level.Stats.CollectedMacGuffinId);
		Assert.Equal(1, level.Stats.GetValue(GameplayEventInt.RealMcGuffinDiscovered));
		Assert.Contains("Start_Stinger_Idol_CAV", AkSoundEngine.PostedEvents.Select(e => e.Name));

		PlayerLoop.StepSeconds(1f);
		// After one more second: 30 - 1 = 29, with slack either side for frame timing.
		Assert.InRange(level.State.EscapeTimeRemaining, 28.5f, 29.1f);
		// The knight walks to (6,9) first and is then sent to the exit at (10,9); the level must
		// complete within 120 frames with the knight inside the exit's area.
		WalkTo(level, 6, 9);
		level.Tap(level.Tile(10, 9));
		TestGame.StepUntil(() => level.State.LevelState == LevelState.LevelCompleted, 120);
		Assert.True(level.Exit.Contains(level.Knight.transform.position));
		Assert.Contains("Start_Victory_CAV", AkSoundEngine.PostedEvents.Select(e => e.Name));
	}

	[Fact]
	public void TheEscapeFailsTheLevelWhenItsTimerRunsOut()
	{
		// The escape timer is cut to one second so the test can run it out quickly.
		LevelBuilder.Level level = LevelBuilder.Load(l => l.Info.escapeTime = 1f);

		// Setting IsDiscovered directly starts the escape without walking to the McGuffin.
		level.McGuffin.IsDiscovered = true;
		PlayerLoop.StepSeconds(0.5f);
		Assert.Equal(LevelState.Escaping, level.State.LevelState);
		// 0.5 + 0.6 = 1.1 seconds in all, past the one-second timer.
		PlayerLoop.StepSeconds(0.6f);

		Assert.Equal(LevelState.LevelFailed, level.State.LevelState);
		// The timer stops at 0 rather than going negative, and on failure every hero's health is
		// 0.
		Assert.Equal(0f, level.State.EscapeTimeRemaining);
		Assert.All(level.Heroes, h => Assert.Equal(0f, h.UnitStats.Health));
		Assert.Contains("Start_Fail_CAV", AkSoundEngine.PostedEvents.Select(e => e.Name));
	}

	[Fact]
	public void AnotherHeroTakesTheLeadOnRequestAndOnDeathUntilNoneIsLeft()
	{
		LevelBuilder.Level level = LevelBuilder.Load();
		// The knight's starting position; the archer is expected to take it over.
		Vector2 start = level.Knight.transform.position;

		// RequestLeaderState returns true when the swap is granted. The new leader is then put
		// where the old one stood and carries the torch and the camera, while the old leader falls
		// back to Follow.
		Assert.True(level.Archer.RequestLeaderState());
		Assert.Same(level.Archer, level.Leader);
		Assert.Equal(start, (Vector2)level.Archer.transform.position);
		Assert.True(level.Torch.transform.IsChildOf(level.Archer.transform));
		Assert.Equal(AdventurerState.Follow, level.Knight.GetComponent<AdventurerStateData>().State);
		Assert.Same(level.Archer.transform, level.GameCamera.GetComponent<CameraFocusData>().Target);
		// The count is 2 after a single request, so the knight's lead at the start is counted as
		// well.
		Assert.Equal(2, level.Stats.GetValue(GameplayEventInt.LeaderChanged));

		// The leader killed: the first living member (the knight) takes over, then the wizard.
		Kill(level.Archer);
		Assert.Same(level.Knight, level.Leader);
		// A dead hero is deactivated.
		Assert.False(level.Archer.gameObject.activeSelf);
		Kill(level.Knight);
		Assert.Same(level.Wizard, level.Leader);
		Assert.True(level.Torch.transform.IsChildOf(level.Wizard.transform));
		// As long as one hero lives, the level stays in Exploring.
		Assert.Equal(LevelState.Exploring, level.State.LevelState);

		Kill(level.Wizard);
		// With no hero left the level fails, and the torch goes back under the party object.
		Assert.Equal(LevelState.LevelFailed, level.State.LevelState);
		Assert.Same(level.Party.transform, level.Torch.transform.parent);
		// One kill is counted for each of the three heroes.
		Assert.Equal(3, level.Stats.GetValue(GameplayEventInt.AdventurerKilled));
	}

	[Fact]
	public void TheTorchLightsTheTilesAroundTheLeaderAndABlockerKeepsTheRestDark()
	{
		FogBlockerData blocker = null;
		LevelBuilder.Level level = LevelBuilder.Load(l =>
		{
			// Across the corridor leaving the first room.
			blocker = l.Child("Blocker", new Vector2(13 * 32 + 16, 9 * 32)).AddComponent<FogBlockerData>();
			blocker.size = new Vector2(32f, 64f);
		});

		// IsHiddenByFog takes either a world point or a TilePosition; near the start both are lit,
		// while (6,9), farther off, is dark.
		Assert.False(level.Fog.IsHiddenByFog(level.Tile(4, 4)));
		Assert.False(level.Fog.IsHiddenByFog(new TilePosition(5, 3)));
		Assert.True(level.Fog.IsHiddenByFog(new TilePosition(6, 9)));

		// The torch pulses between its ranges.
		List<float> ranges = new List<float>();
		// 90 single frames sample the torch range; its minimum and maximum must fall in the two
		// windows below, so the range both shrinks and grows.
		for (int i = 0; i < 90; i++) { PlayerLoop.Step(); ranges.Add(level.Torch.Range); }
		Assert.InRange(ranges.Min(), 79.9f, 86f);
		Assert.InRange(ranges.Max(), 106f, 112.1f);

		// A tile hidden, then revealed as the leader walks up, while the tiles he left fall dark again; the tiles
		// behind the blocker stay dark.
		WalkTo(level, 6, 9);
		WalkTo(level, 11, 9);
		// Once the leader has walked away, the start tile (4,4) is dark again.
		Assert.True(level.Fog.IsHiddenByFog(level.Tile(4, 4)));
		Assert.False(level.Fog.IsHiddenByFog(new TilePosition(6, 9)));
		Assert.False(level.Fog.IsHiddenByFog(new TilePosition(13, 9)));
		Assert.True(level.Fog.IsHiddenByFog(new TilePosition(14, 9)));
		// With the blocker disabled, (14,9) is lit within two frames, so the blocker alone kept it
		// dark.
		blocker.enabled = false;
		PlayerLoop.Step(2);
		Assert.False(level.Fog.IsHiddenByFog(new TilePosition(14, 9)));
	}

	[Fact]
	public void TheCameraFollowsTheLeaderInsideTheLevelAndShakesWhileEscaping()
	{
		LevelBuilder.Level level = LevelBuilder.Load();
		// Half the screen in pixels. The assertions below show the camera position is the world
		// point at the screen's bottom-left: position + half is the leader's tile.
		Vector2 half = new Vector2(Screen.width, Screen.height) / 2f;

		// Near the bottom-left corner the view stops at the level's edge.
		Assert.Equal(Vector2.zero, (Vector2)level.GameCamera.transform.position);
		// Three walks bring the leader to (20,10), where no edge holds the camera and it centres
		// on him exactly.
		WalkTo(level, 6, 9);
		WalkTo(level, 20, 9);
		WalkTo(level, 20, 10);
		Assert.Equal(level.Tile(20, 10) - half, (Vector2)level.GameCamera.transform.position);
		Assert.Equal(level.Tile(20, 10), (Vector2)level.GameCamera.ScreenToWorldPoint(half));

		// Discovering the McGuffin starts the escape; within three frames the shake is active and
		// has moved the camera off the centred position.
		level.McGuffin.IsDiscovered = true;
		PlayerLoop.Step(3);
		Assert.True(level.Shake.IsActive);
		Assert.NotEqual(level.Tile(20, 10) - half, (Vector2)level.GameCamera.transform.position);
		Assert.True(level.Vignette.renderer.enabled);
		// The vignette is shown, and its scale must grow over the next quarter second.
		Vector3 scale = level.Vignette.scale;
		PlayerLoop.StepSeconds(0.25f);
		Assert.True(level.Vignette.scale.x > scale.x);
	}

	[Fact]
	public void AShakenObjectStaysRoundItsPlaceWhileEscapingAndComesBackAfter()
	{
		Transform rubble = null;
		LevelBuilder.Level level = LevelBuilder.Load(l =>
		{
			// A two-second escape bounds the loop below.
			l.Info.escapeTime = 2f;
			rubble = l.Child("Rubble", l.Tile(10, 10)).transform;
			ShakeData shake = rubble.gameObject.AddComponent<ShakeData>();
			// SystemShakeOnEscape is what ties this shake, of intensity 4 decaying by 8 per
			// second, to the escape.
			shake.Intensity = 4f;
			shake.DecayPerSecond = 8f;
			rubble.gameObject.AddComponent<SystemShakeOnEscape>();
		});

		level.McGuffin.IsDiscovered = true;
		float farthest = 0f;
		// Steps while the level is Escaping, at most 600 frames, recording the rubble's largest
		// offset from its tile.
		for (int i = 0; i < 600 && level.State.LevelState == LevelState.Escaping; i++)
		{
			PlayerLoop.Step();
			farthest = Mathf.Max(farthest, Vector2.Distance(rubble.position, level.Tile(10, 10)));
		}
		// The rubble must move at least 1 unit but never farther than the intensity of 4, and once
		// the level fails it is back exactly on its tile.
		Assert.InRange(farthest, 1f, 4f);
		Assert.Equal(LevelState.LevelFailed, level.State.LevelState);
		Assert.Equal(level.Tile(10, 10), (Vector2)rubble.position);
	}

	[Fact]
	public void NoPathLeadsIntoAClosedRoom()
	{
		LevelBuilder.Level level = LevelBuilder.Load();

		// The closed room (columns 18 to 22, rows 15 to 18) has no way in: a tap there leaves the leader where he is.
		Assert.Null(level.Tiles.FindPath(new TilePosition(3, 3), new TilePosition(20, 16)));
		Vector3 start = level.Knight.transform.position;
		level.Tap(level.Tile(20, 16));
		PlayerLoop.StepSeconds(1f);
		// One second after the tap, the knight has moved less than 1 unit.
		Assert.True(Vector2.Distance(level.Knight.transform.position, start) < 1f);
	}

	[Fact]
	public void ATouchGoesToTheUIFirstThenToTheGameThenToTheLeader()
	{
		// The names of the receivers, in the order they got a touch.
		List<string> received = new List<string>();
		InputData ui = null, game = null, gameLater = null;
		// All three receivers sit on this one point, so each tap hits every collider still enabled
		// there.
		Vector2 point = new Vector2(200f, 208f);
		LevelBuilder.Level level = LevelBuilder.Load(l =>
		{
			ui = Receiver(l, "Button", point, l.UICamera.transform, InputFilter.UICollider, 0, received);
			// The chest has priority 2 and the lever 1; the lever is expected to get its touch
			// before the chest even though it is created after it.
			gameLater = Receiver(l, "Chest", point, null, InputFilter.GameCollider, 2, received);
			game = Receiver(l, "Lever", point, null, InputFilter.GameCollider, 1, received);
		});

		// Each tap is consumed by the first enabled receiver; disabling that receiver passes the
		// next tap on to the following one.
		level.Tap(point);
		PlayerLoop.Step(3);
		ui.enabled = false;
		level.Tap(point);
		PlayerLoop.Step(3);
		game.enabled = false;
		level.Tap(point);
		PlayerLoop.Step(3);
		// The third tap went to the chest, so the leader got no move.
		Assert.Equal(AdventurerIntent.Idle, level.Knight.GetComponent<AdventurerIntentData>().Intent);
		gameLater.enabled = false;
		level.Tap(point);
		PlayerLoop.Step(3);

		Assert.Equal(new[] { "Button", "Lever", "Chest" }, received);
		// With every receiver off, the fourth tap reaches the leader as a Move intent to the
		// tapped point.
		Assert.Equal(AdventurerIntent.Move, level.Knight.GetComponent<AdventurerIntentData>().Intent);
		Assert.Equal(point, level.Knight.GetComponent<AdventurerIntentData>().Position);
	}

	[Fact]
	public void MapIndicatorsPointAtTheMcGuffinAndAtTheExitOnceDiscovered()
	{
		// The tutorial pack: a discovered exit is not announced in the HUD's notification log there.
		SystemUIMapIndicatorManager manager = null;
		LevelBuilder.Level level = LevelBuilder.Load(l =>
		{
			// The exit is placed far away so it starts hidden by fog and undiscovered.
			l.Exit.transform.position = l.Tile(30, 20);
			GameObject indicators = l.Child("Indicators", Vector2.zero, l.UICamera.transform);
			manager = indicators.AddComponent<SystemUIMapIndicatorManager>();
			manager.mcGuffinIndicatorPrefab = Indicator("McGuffinIndicator");
			manager.exitIndicatorPrefab = Indicator("ExitIndicator");
		}, "tutorial");
		// Indicators are created under the leader and found here by their target; the true
		// argument includes inactive children.
		UIMapIndicatorData mcGuffin = level.Knight.GetComponentsInChildren<UIMapIndicatorData>(true).Single(i => i.target == level.McGuffin.transform);

		// The McGuffin is far: its arrow sits on a circle round the leader (640 / 2.4), towards it.
		Vector2 direction = ((Vector2)(level.McGuffin.transform.position - level.Knight.transform.position)).normalized;
		Assert.Same(level.Knight.transform, mcGuffin.transform.parent);
		Assert.True(mcGuffin.gameObject.activeSelf);
		// 640 / 2.4 ≈ 266.7 units from the leader, along the unit direction to the McGuffin.
		Assert.Equal(direction * (640f / 2.4f), (Vector2)mcGuffin.transform.localPosition);
		// The message reports the fog, the exit's position and the level state if the exit was
		// found too early.
		Assert.False(level.Stats.IsExitDiscovered, "exit " + level.Fog.IsHiddenByFog(level.Tile(30,20)) + " " + level.Exit.transform.position + " " + level.State.LevelState);

		// A light by the exit shows it through the fog: it is discovered and gets its arrow.
		level.Child("Brazier", level.Tile(30, 19)).AddComponent<FogVisionData>();
		// Two frames let the fog update and the exit's arrow appear.
		PlayerLoop.Step(2);
		Assert.True(level.Stats.IsExitDiscovered);
		UIMapIndicatorData exit = level.Knight.GetComponentsInChildren<UIMapIndicatorData>(true).Single(i => i.target == level.Exit.transform);
		Assert.True(exit.gameObject.activeSelf);
		Assert.Same(level.Knight.transform, exit.transform.parent);

		level.McGuffin.IsDiscovered = true;
		PlayerLoop.Step();
		// Once the McGuffin is taken, its arrow is switched off.
		Assert.False(mcGuffin.gameObject.activeSelf);
	}

	[Fact]
	public void ALeaderSwappedBackGoesOnToTheChestHeMadeFor()
	{
		ChestData chest = null;
		LevelBuilder.Level level = LevelBuilder.Load(l => chest = Chest(l, l.Tile(6, 6)));

		// The knight makes for the chest, hands the lead to the archer and takes it back: he goes on and opens it, once.
		level.Tap(level.Tile(6, 6));
		PlayerLoop.Step(10);
		Assert.True(level.Archer.RequestLeaderState());
		PlayerLoop.Step(10);
		Assert.True(level.Knight.RequestLeaderState());
		// After getting the lead back, the knight must still open the chest within 300 frames; the
		// 30 extra frames would let a second opening post a second sound.
		TestGame.StepUntil(() => chest.IsOpen, 300);
		PlayerLoop.Step(30);
		Assert.Single(AkSoundEngine.PostedEvents, e => e.Name == "Play_Chest");
	}

	static ChestData Chest(LevelBuilder.Level level, Vector2 position)
	{
		GameObject go = level.Child("Chest", position);
		go.AddComponent<InteractableData>();
		level.Child("Selector", position, go.transform).AddComponent<SelectorData>();
		go.AddComponent<MovementData>();
		ChestData chest = go.AddComponent<ChestData>();
		chest.openSoundEvent = "Play_Chest";
		return chest;
	}

	// Taps a tile and steps until the leader stands on it (off by the camera's shake while escaping).
	static void WalkTo(LevelBuilder.Level level, int x, int y)
	{
		// Uses level.Leader, so it walks whichever hero leads at the time.
		Vector2 target = level.Tile(x, y);
		level.Tap(target);
		TestGame.StepUntil(() => level.Leader.GetComponent<AdventurerStateData>().State == AdventurerState.Idle &&
			Vector2.Distance(level.Leader.transform.position, target) < 6f, 900);
	}

	// A full hit on the hero, resolved by its SystemUnitDefense.
	static void Kill(ServiceAdventurerPartyMember hero)
	{
		// A percentage-based attack of 1 from the monster faction is queued on AttackableData and
		// only takes effect during the frames stepped after it.
		hero.GetComponent<AttackableData>().AddAttack(new AttackDescription(Vector2.zero, 1f, AttackFaction.Monsters) { IsPercentageBased = true });
		PlayerLoop.Step(2);
		Assert.Equal(0f, hero.UnitStats.Health);
	}

	static InputData Receiver(LevelBuilder.Level level, string name, Vector2 position, Transform parent, InputFilter filter, int priority, List<string> received)
	{
		GameObject go = level.Child(name, position, parent);
		go.AddComponent<BoxCollider>().size = new Vector3(64f, 64f, 10f);
		InputData input = go.AddComponent<InputData>();
		input.Filter = filter;
		input.Priority = priority;
		input.OnTouchBegan += (InputData data, int touchId, ref bool consumed) => { received.Add(name); consumed = true; };
		return input;
	}

	static UIMapIndicatorData Indicator(string name)
	{
		// Builds a map indicator prefab: a mesh renderer, the indicator component, and a child pin
		// sprite set as its pointer pin.
		GameObject prefab = Resources.NewPrefab(name);
		prefab.AddComponent<MeshRenderer>();
		UIMapIndicatorData indicator = prefab.AddComponent<UIMapIndicatorData>();
		GameObject pin = new GameObject("Pin");
		pin.transform.parent = prefab.transform;
		indicator.pointerPin = pin.AddComponent<tk2dSprite>();
		return indicator;
	}
}
