using System.Collections.Generic;
using UnityEngine;
using Game.Progress;

/// <summary>
/// The game's achievements and their progress. ReportProgress adds steps to an achievement,
/// remembers them and reports the new percentage to the social platform (UnityEngine.Social).
/// The steps are kept per achievement in memory, read from PlayerPrefs on first use, and written
/// back by SaveAchievementProgress.
/// </summary>
public static class AchievementHelper
{
    private const string PrefsPrefix = "Achievement_";
    private const string RetroactiveCheckKey = "Achievement_RetroactiveGearUnlockCheck";

    // Thresholds of the feats.
    public const float HealingLowTarget = 0.25f;        // heal a hero at or below 25% health
    public const float HealingHighTarget = 0.9f;        // heal a hero at or above 90% health
    public const float AbsorbedDamageTarget = 100f;     // damage absorbed while invulnerable
    public const int HardMonsterDifficultyLevelDiff = 3; // monster levels above the leader's
    public const int TargetAchievementExpeditionCost = 1000; // coins paid for one expedition

    // Collecting and repeating.
    public static readonly Achievement CollectCoins = new Achievement("collect_coins", 10000);
    public static readonly Achievement CollectGems = new Achievement("collect_gems", 100);
    public static readonly Achievement OpenDoors = new Achievement("open_doors", 25);
    public static readonly Achievement DefeatMonsters = new Achievement("defeat_monsters", 100);
    public static readonly Achievement Expeditions = new Achievement("expeditions", 10);
    public static readonly Achievement Collector = new Achievement("collector", 9);
    public static readonly Achievement BronzeMacGuffin = new Achievement("bronze_macguffin", 1);
    public static readonly Achievement SilverMacGuffin = new Achievement("silver_macguffin", 1);
    public static readonly Achievement GoldMacGuffin = new Achievement("gold_macguffin", 1);

    // Level feats.
    public static readonly Achievement Tutorial = new Achievement("tutorial", 1);
    public static readonly Achievement TutorialSecret = new Achievement("tutorial_secret", 1);
    public static readonly Achievement FamousExplorer = new Achievement("famous_explorer", 1);
    public static readonly Achievement CloseCall = new Achievement("close_call", 1);
    public static readonly Achievement EscapeArtist = new Achievement("escape_artist", 1);
    public static readonly Achievement Resilient = new Achievement("resilient", 1);
    public static readonly Achievement OneHeroAlive = new Achievement("one_hero_alive", 1);
    public static readonly Achievement NoDamage = new Achievement("no_damage", 1);
    public static readonly Achievement NoCollect = new Achievement("no_collect", 1);
    public static readonly Achievement Team = new Achievement("team", 1);
    public static readonly Achievement KnightOnly = new Achievement("knight_only", 1);
    public static readonly Achievement ArcherOnly = new Achievement("archer_only", 1);
    public static readonly Achievement WizardOnly = new Achievement("wizard_only", 1);
    public static readonly Achievement DungeonDeath = new Achievement("dungeon_death", 1);

    // Items and care.
    public static readonly Achievement Revive = new Achievement("revive", 1);
    public static readonly Achievement Heal = new Achievement("heal", 1);
    public static readonly Achievement HealingLow = new Achievement("healing_low", 1);
    public static readonly Achievement HealingHigh = new Achievement("healing_high", 1);
    public static readonly Achievement AlreadyProtected = new Achievement("already_protected", 1);

    // Combat.
    public static readonly Achievement Invincible = new Achievement("invincible", 1);
    public static readonly Achievement PerfectPlan = new Achievement("perfect_plan", 1);
    public static readonly Achievement FireProtection = new Achievement("fire_protection", 1);
    public static readonly Achievement Executioner = new Achievement("executioner", 1);
    public static readonly Achievement FirstMonsterKill = new Achievement("first_monster_kill", 1);
    public static readonly Achievement HigherMonster = new Achievement("higher_monster", 1);
    public static readonly Achievement BatBatBoy = new Achievement("bat_bat_boy", 1);
    public static readonly Achievement BatOutOfHell = new Achievement("bat_out_of_hell", 1);
    public static readonly Achievement Pinata = new Achievement("pinata", 1);
    public static readonly Achievement TrapDeath = new Achievement("trap_death", 1);
    public static readonly Achievement MonsterDeath = new Achievement("monster_death", 1);

    // Equipment.
    public static readonly Achievement FirstUnlock = new Achievement("first_unlock", 1);
    public static readonly Achievement SpendExpedition = new Achievement("spend_expedition", 1);
    public static readonly Achievement EquipHead = new Achievement("equip_head", 1);
    public static readonly Achievement EquipBody = new Achievement("equip_body", 1);
    public static readonly Achievement EquipMainHand = new Achievement("equip_main_hand", 1);
    public static readonly Achievement EquipOffHand = new Achievement("equip_off_hand", 1);
    public static readonly Achievement Tier1Knight = new Achievement("tier1_knight", 1);
    public static readonly Achievement Tier2Knight = new Achievement("tier2_knight", 1);
    public static readonly Achievement Tier3Knight = new Achievement("tier3_knight", 1);
    public static readonly Achievement Tier4Knight = new Achievement("tier4_knight", 1);
    public static readonly Achievement Tier1Archer = new Achievement("tier1_archer", 1);
    public static readonly Achievement Tier2Archer = new Achievement("tier2_archer", 1);
    public static readonly Achievement Tier3Archer = new Achievement("tier3_archer", 1);
    public static readonly Achievement Tier4Archer = new Achievement("tier4_archer", 1);
    public static readonly Achievement Tier1Wizard = new Achievement("tier1_wizard", 1);
    public static readonly Achievement Tier2Wizard = new Achievement("tier2_wizard", 1);
    public static readonly Achievement Tier3Wizard = new Achievement("tier3_wizard", 1);
    public static readonly Achievement Tier4Wizard = new Achievement("tier4_wizard", 1);

    // Steps done per achievement id, read from PlayerPrefs on first use.
    private static readonly Dictionary<string, int> progress = new Dictionary<string, int>();
    private static bool? didRetroactiveGearUnlockCheck;

    /// <summary>
    /// Set when a hero takes damage; the NoDamage feat of a completed level reads it.
    /// </summary>
    public static bool DidTakeDamage { get; set; }

    /// <summary>
    /// Whether the one-off check that reports gear unlocked before achievements existed has run.
    /// Saved by SaveAchievementProgress.
    /// </summary>
    public static bool DidRetroactiveGearUnlockCheck
    {
        get
        {
            if (!didRetroactiveGearUnlockCheck.HasValue)
            {
                didRetroactiveGearUnlockCheck = PlayerPrefs.GetInt(RetroactiveCheckKey, 0) != 0;
            }
            return didRetroactiveGearUnlockCheck.Value;
        }
        set { didRetroactiveGearUnlockCheck = value; }
    }

    // The steps done so far for the achievement.
    private static int GetProgress(Achievement achievement)
    {
        int steps;
        if (!progress.TryGetValue(achievement.Id, out steps))
        {
            steps = PlayerPrefs.GetInt(PrefsPrefix + achievement.Id, 0);
            progress[achievement.Id] = steps;
        }
        return steps;
    }

    /// <summary>
    /// Adds amount steps (capped at the achievement's steps) and reports the percentage done to the
    /// social platform. A completed achievement, or an amount of 0 or less, changes nothing.
    /// </summary>
    public static void ReportProgress(Achievement achievement, int amount)
    {
        int done = GetProgress(achievement);
        if (amount <= 0 || done >= achievement.Steps)
        {
            return;
        }
        done = Mathf.Min(achievement.Steps, done + amount);
        progress[achievement.Id] = done;

        double percent = 100.0 * done / achievement.Steps;
        Social.ReportProgress(achievement.Id, percent, success =>
        {
            if (!success)
            {
                Debug.Log("Achievement " + achievement.Id + " not reported (" + percent + "%)");
            }
        });
    }

    // Writes the progress of every achievement used so far and the retroactive-check flag.
    public static void SaveAchievementProgress()
    {
        foreach (KeyValuePair<string, int> entry in progress)
        {
            PlayerPrefs.SetInt(PrefsPrefix + entry.Key, entry.Value);
        }
        PlayerPrefs.SetInt(RetroactiveCheckKey, DidRetroactiveGearUnlockCheck ? 1 : 0);
        PlayerPrefs.Save();
    }
}
