using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a level scene. The level's data sits under it (LevelTileData, LevelStateData,
/// LevelStatsData, LevelInfoData, the party, ...). InitScene sets the level up; afterwards it
/// drives what no level object drives itself: the traps' sequences and the exit areas.
/// </summary>
public class GameScene : BaseScene
{
	protected static GameScene localInstance;

	protected ModalData optionsModal;
	protected LevelConfiguration levelConfiguration;
	protected bool isLevelInitialized;

	// Lookups, cached once found.
	protected LevelStateData levelState;
	protected LevelStatsData levelStats;
	protected LevelInfoData levelInfo;
	protected LevelTileData levelTiles;
	protected TreasurePoolData treasurePool;
	protected TutorialManagerData tutorialManager;
	protected SystemGameSceneController gameInterfaceController;
	protected NotificationPoolData notificationPool;
	protected AdventurerPartyData adventurerParty;
	protected GlobalDynamicCollisions dynamicCollisions;
	protected GlobalFog fog;
	protected ExitAreaData[] exitAreas;

	protected Dictionary<string, List<UnitStatsData>> monsters = new Dictionary<string, List<UnitStatsData>>();
	protected ServiceTrap[] traps = new ServiceTrap[0];
	protected List<ExitAreaData> exitsHoldingLeader = new List<ExitAreaData>();

	/// <summary>
	/// The level scene, set in Awake (found if a level object asks first). After the scene is
	/// destroyed it compares equal to null, while calls on it still answer from its caches.
	/// </summary>
	public static GameScene Instance
	{
		get
		{
			if ((object)localInstance == null)
			{
				localInstance = FindObjectOfType<GameScene>();
			}
			return localInstance;
		}
	}

	public GameSceneData SceneData { get { return (GameSceneData)sceneData; } }
	public ModalData OptionsModal { get { return optionsModal; } }

	/// <summary>The configuration of the expedition's current level.</summary>
	public LevelConfiguration LevelConfiguration
	{
		get
		{
			if (levelConfiguration == null)
			{
				ExpeditionState expedition = MainEngine.PlayerProgress.ExpeditionState;
				levelConfiguration = MainEngine.Levels.GetLevelConfiguration(expedition.currentLevelPack, expedition.currentLevelIndex);
			}
			return levelConfiguration;
		}
	}

	public AdventurerPartyData AdventurerParty { get { return FindInScene(ref adventurerParty); } }

	/// <summary>The unit-versus-unit collision manager, added to the scene root if missing.</summary>
	public GlobalDynamicCollisions DynamicCollisions { get { return FindOrAdd(ref dynamicCollisions); } }

	public LevelStateData FindLevelStateData() { return FindInScene(ref levelState); }
	public LevelStatsData FindLevelStatsData() { return FindInScene(ref levelStats); }
	public LevelInfoData FindLevelInfoData() { return FindInScene(ref levelInfo); }
	public LevelTileData FindLevelTileData() { return FindInScene(ref levelTiles); }
	public TutorialManagerData FindTutorialManager() { return FindInScene(ref tutorialManager); }
	public SystemGameSceneController FindGameInterfaceController() { return FindInScene(ref gameInterfaceController); }
	public NotificationPoolData FindNotificationPool() { return FindInScene(ref notificationPool); }

	/// <summary>The treasure pool, added to the scene root if missing.</summary>
	public TreasurePoolData FindTreasurePool() { return FindOrAdd(ref treasurePool); }

	public ExitAreaData[] FindExitAreaData()
	{
		if (exitAreas == null)
		{
			exitAreas = GetComponentsInChildren<ExitAreaData>(true);
		}
		return exitAreas;
	}

	/// <summary>The descriptions (ids) of the level's McGuffins, in LevelInfoData's order.</summary>
	public List<MacGuffinDescriptionData> FindMacGuffins()
	{
		List<MacGuffinDescriptionData> result = new List<MacGuffinDescriptionData>();
		foreach (McGuffinData mcGuffin in FindLevelInfoData().McGuffins)
		{
			MacGuffinDescriptionData description = mcGuffin.GetComponent<MacGuffinDescriptionData>();
			if (description != null)
			{
				result.Add(description);
			}
		}
		return result;
	}

	/// <summary>The active interactables within range of a position, nearest first.</summary>
	public List<InteractableData> FindInteractablesNear(Vector2 position, float range)
	{
		List<InteractableData> result = new List<InteractableData>();
		foreach (InteractableData interactable in GetComponentsInChildren<InteractableData>())
		{
			if (Vector2.Distance(position, interactable.transform.position) <= range)
			{
				result.Add(interactable);
			}
		}
		result.Sort((a, b) => Vector2.Distance(position, a.transform.position).CompareTo(Vector2.Distance(position, b.transform.position)));
		return result;
	}

	/// <summary>
	/// Monsters register from their Awake. Once the level is set up, a new monster gets its tier
	/// stats at once and is counted as created.
	/// </summary>
	public void RegisterMonster(string monsterName, UnitStatsData unit)
	{
		if (string.IsNullOrEmpty(monsterName))
		{
			return;
		}
		List<UnitStatsData> units;
		if (!monsters.TryGetValue(monsterName, out units))
		{
			units = new List<UnitStatsData>();
			monsters.Add(monsterName, units);
		}
		units.Add(unit);
		if (isLevelInitialized)
		{
			ApplyMonsterTier(monsterName, unit);
			FindLevelStatsData().LogEvent(GameplayEventInt.MonsterCreated);
		}
	}

	public void UnregisterMonster(string monsterName, UnitStatsData unit)
	{
		List<UnitStatsData> units;
		if (!string.IsNullOrEmpty(monsterName) && monsters.TryGetValue(monsterName, out units))
		{
			units.Remove(unit);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		localInstance = this;
	}

	protected override void Start()
	{
		base.Start();
		FindUICamera();
		sceneData = MainEngine.GameSceneData.OnSceneStarted(this);
	}

	/// <summary>
	/// Loads the options and store modals, then sets the level up: randomized monsters and traps,
	/// treasures, teleports, the monsters' tier stats, the McGuffins, the treasure pool, the
	/// starting counts, the fog and the HUD; last, the level starts Exploring.
	/// </summary>
	public override IEnumerator InitScene()
	{
		yield return null;

		yield return LoadModal(ModalId.Options);
		yield return null;
		optionsModal = InitLastLoadedModal();
		if (optionsModal != null)
		{
			optionsModal.GetComponent<SystemOptionsModalController>().ChangeLayout(OptionsModalLayout.WithExpedition);
		}
		yield return null;

		yield return LoadModal(ModalId.Store);
		yield return null;
		storeModal = InitLastLoadedModal();
		yield return null;

		// Randomized objects: the unselected ones are destroyed at the end of the frame, before
		// the teleports link and the counts below are taken.
		SelectForSpawning();
		foreach (MonsterData monster in GetComponentsInChildren<MonsterData>(true))
		{
			monster.InitLevel();
		}
		foreach (TrapRandomizerData trap in GetComponentsInChildren<TrapRandomizerData>(true))
		{
			trap.InitLevel();
		}
		foreach (TreasureData treasure in GetComponentsInChildren<TreasureData>(true))
		{
			treasure.InitLevel();
		}
		yield return null;

		// Traps link a target first; the targets left unlinked then remove themselves.
		foreach (TeleportTrapData teleport in GetComponentsInChildren<TeleportTrapData>(true))
		{
			teleport.Init();
		}
		foreach (TeleportTargetData target in GetComponentsInChildren<TeleportTargetData>(true))
		{
			target.Init();
		}
		yield return null;

		InitLevelContent();
		yield return null;

		levelState.LevelState = LevelState.Exploring;
	}

	protected void InitLevelContent()
	{
		LevelConfiguration configuration = LevelConfiguration;
		FindLevelStateData();
		LevelStatsData stats = FindLevelStatsData();

		// Monsters' tier stats for the level's monster level.
		int monsterCount = 0;
		foreach (KeyValuePair<string, List<UnitStatsData>> entry in monsters)
		{
			entry.Value.RemoveAll(unit => unit == null);
			foreach (UnitStatsData unit in entry.Value)
			{
				ApplyMonsterTier(entry.Key, unit);
				++monsterCount;
			}
		}

		// The heroes start with their saved gear, stats and health.
		foreach (SystemAdventurerAI hero in GetComponentsInChildren<SystemAdventurerAI>(true))
		{
			UnitStatsData heroStats = hero.GetComponent<UnitStatsData>();
			CharacterSaveState save = MainEngine.PlayerProgress.CharacterSaveStates[(int)heroStats.HeroClass];
			heroStats.InitFromCharacterSave(save);
			hero.GetComponent<ServiceUnitAttack>().InitFromCharacterSave(save);
			hero.GetComponent<UnitAnimationData>().InitFromCharacterSave(save);
		}

		InitMacGuffins(configuration);
		NotificationPoolData pool = FindNotificationPool();
		if (pool != null && pool.macGuffinAvailableNotification != null)
		{
			NotificationConfigurationMacGuffinAvailableData images = pool.macGuffinAvailableNotification.GetComponent<NotificationConfigurationMacGuffinAvailableData>();
			if (images != null)
			{
				images.SetMacGuffinImage();
			}
		}

		// Every treasure source (also those just instantiated, which have not started) joins the
		// pool before the level's treasure is spread over them.
		foreach (TreasureDropData source in GetComponentsInChildren<TreasureDropData>(true))
		{
			source.Init();
		}
		FindTreasurePool().SpreadTreasure(configuration);

		// Secret passages become openable; the closed ones are the secrets to find.
		int secretCount = 0;
		foreach (SecretPassageData secret in GetComponentsInChildren<SecretPassageData>(true))
		{
			secret.IsAvailable = true;
			if (!secret.IsOpen)
			{
				++secretCount;
			}
		}

		int heroCount = 0;
		if (AdventurerParty != null)
		{
			foreach (ServiceAdventurerPartyMember hero in AdventurerParty.PartyMembers)
			{
				if (hero != null && hero.UnitStats.Health > 0f)
				{
					++heroCount;
				}
			}
		}
		stats.LogEvent(GameplayEventInt.StartingAdventurerCount, heroCount);
		stats.LogEvent(GameplayEventInt.MonsterCreated, monsterCount);
		stats.LogEvent(GameplayEventInt.SecretsCreated, secretCount);
		AchievementHelper.DidTakeDamage = false;

		traps = GetComponentsInChildren<ServiceTrap>(true);
		GlobalFog[] fogs = GetComponentsInChildren<GlobalFog>(true);
		fog = fogs.Length > 0 ? fogs[0] : null;
		if (fog != null && fog.enabled && fog.gameObject.activeSelf && FindLevelTileData() != null)
		{
			fog.PrepareStartingfog();
		}

		SystemGameSceneController controller = FindGameInterfaceController();
		if (controller != null)
		{
			controller.InitializeInterface();
		}

		// An exit the leader already stands in does not count as reached.
		exitsHoldingLeader.Clear();
		ServiceAdventurerPartyMember leader = AdventurerParty != null ? AdventurerParty.Leader : null;
		foreach (ExitAreaData exit in FindExitAreaData())
		{
			if (leader != null && exit.isExit && exit.Contains(leader.transform.position))
			{
				exitsHoldingLeader.Add(exit);
			}
		}
		isLevelInitialized = true;
	}

	/// <summary>
	/// The configuration counts McGuffins per tier ([1, 0, 2]: one of tier 1, two of tier 3). Each
	/// is drawn from its tier, different from the others, and given to a placement picked at
	/// random; placements left over keep their scene id (no known uid: a McGuffin that is not real).
	/// </summary>
	protected void InitMacGuffins(LevelConfiguration configuration)
	{
		List<MacGuffinDescriptionData> placements = FindMacGuffins();
		List<int> used = new List<int>();
		for (int tierIndex = 0; configuration != null && tierIndex < configuration.MacGuffins.Count; ++tierIndex)
		{
			int tier = tierIndex + 1;
			for (int n = 0; n < configuration.MacGuffins[tierIndex] && placements.Count > 0; ++n)
			{
				List<MacGuffinDescription> candidates = MainEngine.MacGuffins.GetAllMacGuffins().FindAll(m => m.tier == tier && !used.Contains(m.uid));
				MacGuffinDescription description = candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : MainEngine.MacGuffins.GetRandomMacGuffinFromTier(tier);
				if (description == null)
				{
					continue;
				}
				MacGuffinDescriptionData placement = placements[Random.Range(0, placements.Count)];
				placements.Remove(placement);
				used.Add(description.uid);
				placement.id = description.uid;
				placement.UpdateMacGuffin();
			}
		}
	}

	// Within each randomizer group one value is drawn; the objects holding it are selected.
	protected void SelectForSpawning()
	{
		MonsterData[] monsterObjects = GetComponentsInChildren<MonsterData>(true);
		Dictionary<int, int> monsterPicks = DrawGroupValues(monsterObjects, m => m.monsterRandomizerGroup, m => m.monsterRandomizerValue);
		foreach (MonsterData monster in monsterObjects)
		{
			monster.selectedForSpawning = monsterPicks[monster.monsterRandomizerGroup] == monster.monsterRandomizerValue;
		}
		TrapRandomizerData[] trapObjects = GetComponentsInChildren<TrapRandomizerData>(true);
		Dictionary<int, int> trapPicks = DrawGroupValues(trapObjects, t => t.trapRandomizerGroup, t => t.trapRandomizerValue);
		foreach (TrapRandomizerData trap in trapObjects)
		{
			trap.selectedForSpawning = trapPicks[trap.trapRandomizerGroup] == trap.trapRandomizerValue;
		}
	}

	protected static Dictionary<int, int> DrawGroupValues<T>(T[] objects, System.Func<T, int> group, System.Func<T, int> value)
	{
		Dictionary<int, List<int>> values = new Dictionary<int, List<int>>();
		foreach (T item in objects)
		{
			List<int> groupValues;
			if (!values.TryGetValue(group(item), out groupValues))
			{
				groupValues = new List<int>();
				values.Add(group(item), groupValues);
			}
			if (!groupValues.Contains(value(item)))
			{
				groupValues.Add(value(item));
			}
		}
		Dictionary<int, int> picks = new Dictionary<int, int>();
		foreach (KeyValuePair<int, List<int>> entry in values)
		{
			picks.Add(entry.Key, entry.Value[Random.Range(0, entry.Value.Count)]);
		}
		return picks;
	}

	protected void ApplyMonsterTier(string monsterName, UnitStatsData unit)
	{
		MonsterStats stats = MainEngine.Monsters.GetMonsterStats(monsterName);
		if (stats != null && LevelConfiguration != null)
		{
			int levelOffset = 0;
			unit.ApplyTierStats(stats.GetStatsForLevel(LevelConfiguration.MonsterLevel, ref levelOffset));
		}
	}

	public override void Update()
	{
		base.Update();
		if (!isLevelInitialized)
		{
			return;
		}

		// ServiceTrap fills Sequences and nothing else advances them.
		foreach (ServiceTrap trap in traps)
		{
			if (trap != null && trap.Sequences != null)
			{
				foreach (Sequence sequence in trap.Sequences)
				{
					sequence.Update();
				}
			}
		}

		LevelState state = levelState.LevelState;
		if (state == LevelState.Exploring || state == LevelState.Escaping)
		{
			UpdateExits(state);
		}
	}

	/// <summary>
	/// The exit is discovered once the fog shows it (at once in a level without fog). The leader
	/// stepping into it completes the level while escaping, and asks to leave without the McGuffin
	/// while exploring.
	/// </summary>
	protected void UpdateExits(LevelState state)
	{
		ServiceAdventurerPartyMember leader = AdventurerParty != null ? AdventurerParty.Leader : null;
		bool hasFog = fog != null && fog.enabled && fog.gameObject.activeSelf;
		foreach (ExitAreaData exit in FindExitAreaData())
		{
			if (exit == null || !exit.isExit)
			{
				continue;
			}
			if (!levelStats.IsExitDiscovered && (!hasFog || !fog.IsHiddenByFog((Vector2)exit.transform.position)))
			{
				levelStats.IsExitDiscovered = true;
			}

			bool isInside = leader != null && exit.Contains(leader.transform.position);
			if (isInside && !exitsHoldingLeader.Contains(exit))
			{
				exitsHoldingLeader.Add(exit);
				if (state == LevelState.Escaping)
				{
					levelState.LevelState = LevelState.LevelCompleted;
					return;
				}
				SystemGameSceneController controller = FindGameInterfaceController();
				if (controller != null)
				{
					controller.OpenExitModal();
				}
			}
			else if (!isInside)
			{
				exitsHoldingLeader.Remove(exit);
			}
		}
	}

	// Finds a component under the scene once; a destroyed one is kept (it compares equal to
	// null), so lookups during teardown answer null instead of searching a dying hierarchy.
	protected T FindInScene<T>(ref T cache) where T : Component
	{
		if ((object)cache == null)
		{
			T[] found = GetComponentsInChildren<T>(true);
			cache = found.Length > 0 ? found[0] : null;
		}
		return cache;
	}

	protected T FindOrAdd<T>(ref T cache) where T : Component
	{
		if (FindInScene(ref cache) == null && (object)cache == null)
		{
			cache = gameObject.AddComponent<T>();
		}
		return cache;
	}
}
