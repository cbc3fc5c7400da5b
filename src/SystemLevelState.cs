using System;
using System.Collections.Generic;
using UnityEngine;

// This component manages the 'state' of an unfolding level whether or not it is 'exploring'
[RequireComponent(typeof(LevelStateData))]
public class SystemLevelState : BaseSystem
{
    protected LevelStateData levelState;            // Access to 'state' data
    protected LevelStatsData levelStats;                // Access to 'stats/interest' data
    protected LevelInfoData levelInfo;              // Used to acquire variables that implement level specicific player ratings vars
    protected AdventurerPartyData adventurerParty;  // Access to first player and/or player's party data

    // Called to initialize the component.
    protected override void Awake()
    {
        base.Awake();
        levelState = GetComponent<LevelStateData>();
        // Scene lookups happen in Awake, so GameScene.Instance must already exist.
        adventurerParty = GameScene.Instance.AdventurerParty;
        levelStats = GameScene.Instance.FindLevelStatsData();
        levelInfo = GameScene.Instance.FindLevelInfoData();
    }

    // Called to register to events.
    protected override void RegisterDataEvents() 
    {
        base.RegisterDataEvents();
        levelState.OnLevelStateChanged += OnLevelStateChanged;
    }

    // Called to unregister from events.
    protected override void UnregisterDataEvents()
    {
        levelState.OnLevelStateChanged -= OnLevelStateChanged;
        base.UnregisterDataEvents();
    }
    
    // Called when an explicit change in level state occurs.
    protected void OnLevelStateChanged(LevelStateData data)
    {
        // Switches on the current state, not on the data passed in; other states do nothing.
        switch (levelState.LevelState)
        {
            case  LevelState.LevelFailed:
                OnLevelFailed();
                break;

            case LevelState.Escaping:
                OnEscapeStarted();
                break;

            case LevelState.Exploring:
                OnExplorationStarted();
                break;

            case LevelState.LevelCompleted:
                OnLevelCompleted();
                break;
        }
    }

    // Updates 'state' specific function during Update() phase.
    protected void Update()
    {

        switch (levelState.LevelState)
        {
            case LevelState.LevelFailed:
                UpdateLevelFailed();
                break;

            case LevelState.Escaping:
                UpdateEscaping();
                break;

            case LevelState.Exploring:
                UpdateExploring();
                break;

            case LevelState.LevelCompleted:
                UpdateLevelCompleted();
                break;
        }

    }

    // Called when level fails
    protected void OnLevelFailed()
    {
        // Ensure remaining adveruters are not active
        foreach (ServiceAdventurerPartyMember adventurer in adventurerParty.PartyMembers)
        {
            // Health is zeroed before the end-of-level stats are gathered, so those stats see the
            // whole party at zero.
            adventurer.UnitStats.Health = 0.0f;
        }
        // Parameters alternate as key, value, key, value.
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.LevelFailed, false, new string[] {
                "Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
                "Scene Name", GameScene.Instance.SceneData.SceneName,
                "Escape Triggered", levelState.EscapeWasTriggered.ToString(),
                "Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount });
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.EndOfLevelHeroesStats, false, adventurerParty.GetPartyEndLevelStats());
        // false marks the stats as a failed level; the completed path passes true.
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.EndOfLevelStats, false, levelStats.GetEndLevelStats(false));

    }

    // Called when level is completed
    protected void OnLevelCompleted()
    {
        Debug.Log("End of Level " + MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex);
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.LevelCompleted, false, new string[] {
                "Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
                "Scene Name", GameScene.Instance.SceneData.SceneName,
                "Escape Triggered?", levelState.EscapeWasTriggered.ToString(),
                "Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount });
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.EndOfLevelHeroesStats, false, adventurerParty.GetPartyEndLevelStats());
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.EndOfLevelStats, false, levelStats.GetEndLevelStats(true));

        // Achievement checking
        Dictionary<string, string> endLevelStats = adventurerParty.GetPartyEndLevelStats();
        // These keys must exist and parse as floats, or this throws.
        float tankUsageTime = float.Parse(endLevelStats["Usage Time Tank"]);
        float rangeUsageTime = float.Parse(endLevelStats["Usage Time Range"]);
        float magicUsageTime = float.Parse(endLevelStats["Usage Time Magic"]);
        // Levels in the tutorial pack never report achievements.
        if (MainEngine.PlayerProgress.ExpeditionState.currentLevelPack != "tutorial")
        {
            // Team needs all three heroes used. A solo achievement needs exactly one. Using two,
            // such as tank 30 and range 12 with magic 0, reports nothing.
            if (tankUsageTime > 0.0f && rangeUsageTime > 0.0f && magicUsageTime > 0.0f)
            {
                AchievementHelper.ReportProgress(AchievementHelper.Team, 1);
            }
            else if (tankUsageTime > 0.0f && rangeUsageTime == 0.0f && magicUsageTime == 0.0f)
            {
                AchievementHelper.ReportProgress(AchievementHelper.KnightOnly, 1);
            }
            else if (tankUsageTime == 0.0f && rangeUsageTime > 0.0f && magicUsageTime == 0.0f)
            {
                AchievementHelper.ReportProgress(AchievementHelper.ArcherOnly, 1);
            }
            else if (tankUsageTime == 0.0f && rangeUsageTime == 0.0f && magicUsageTime > 0.0f)
            {
                AchievementHelper.ReportProgress(AchievementHelper.WizardOnly, 1);
            }
        }
    }

    // Called when level is started
    protected void OnExplorationStarted()
    {
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.LevelStarted, false, new string[] {
                "Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
                "Scene Name", GameScene.Instance.SceneData.SceneName,
                "Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount });
    }

    // Called when escape has been triggered
    protected void OnEscapeStarted()
    {
        // The timer restarts from the level's escapeTime each time Escaping is entered.
        levelState.EscapeTimeRemaining = levelInfo.escapeTime;
        levelState.EscapeWasTriggered = true;
        foreach (ServiceAdventurerPartyMember adventurer in adventurerParty.PartyMembers)
        {
            // Multiplies the current speed, so entering Escaping twice compounds it: 4 becomes 5,
            // then 6.25. Nothing here reverts it.
            adventurer.Movement.MaxSpeed *= 1.25f;
        }
    }

    // Called in overall update when level has failed
    protected void UpdateLevelFailed()
    {
    }

    // Called in overall update when still exploring the level.
    protected void UpdateExploring()
    {
        levelStats.ExploringTime += Time.deltaTime;
        // Only the current leader's active time grows.
        adventurerParty.Leader.UnitStats.TimeActive += Time.deltaTime;
    }

    // Called in overall update when the party is trying to escape the dungeon.
    protected void UpdateEscaping()
    {
        levelStats.EscapingTime += Time.deltaTime;
        adventurerParty.Leader.UnitStats.TimeActive += Time.deltaTime;
        // Counts down by frame time, so it stops when Time.timeScale is 0.
        levelState.EscapeTimeRemaining -= Time.deltaTime;

        // Fail party if didn't escape in time
        if (levelState.EscapeTimeRemaining <= 0.0f)
        {
            // Clamped so the remaining time never reads negative. From the next frame Update runs
            // UpdateLevelFailed instead.
            levelState.EscapeTimeRemaining = 0.0f;
            levelState.LevelState = LevelState.LevelFailed;
        }
    }

    // Called in overall update when exiting the level has completed
    protected void UpdateLevelCompleted()
    {
    }
}
