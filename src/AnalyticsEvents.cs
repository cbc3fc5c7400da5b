/*
 * Gathers the string names of tracked events in one static class, grouped by area: currency spent,
 * menu buttons and video reward outcomes, level and expedition results, revive prompts, pickups
 * and deaths, loadout and shop setup, profile creation, tutorial steps and store purchases. The
 * string values, not the field names, are what reach any consumer. Renaming a field changes no
 * output, but editing a value changes the event name produced.
 */
using UnityEngine;

public static class AnalyticsEvents
{
	/// <summary>
	/// These first six are const, so their values are compiled into each caller, and changing one
	/// needs those callers rebuilt.
	/// </summary>
	public const string CoinsSpent    = "Soft Currency Spent";
	public const string GemsSpent     = "Hard Currency Spent";

	public const string LaunchedFromNotification = "LaunchedFromNotif";

	public const string EquipmentUnlockWithGemsBegin	= "EquipmentUnlockWithGems-Begin";
	public const string EquipmentUnlockedWithGemsConfirm= "EquipmentUnlockedWithGems-Confirm";
	public const string ViewCollectionClicked = "ViewCollectionClicked";

	/// <summary>
	/// From here on the names are plain static fields, neither const nor readonly. They are read at
	/// run time and any code can reassign them.
	/// </summary>
	public static string MenuPlay               = "MenuPlay";
	public static string MenuContinue           = "MenuContinue";
	public static string MenuMoreGames          = "MenuMoreGames";
	public static string MenuEveryplay          = "MenuEveryplay";
	public static string MenuGetCoins           = "MenuGetCoins";
	public static string MenuGameCenter         = "MenuGameCenter";
	public static string MenuVideoRewardStart	= "MenuVideoRewardStart";
	public static string MenuVideoRewardNoContent = "MenuVideoRewardNoContent";
	public static string MenuVideoRewardCancelled = "MenuVideoRewardCancelled";
	public static string MenuVideoRewardCompleted = "MenuVideoRewardCompleted";

	public static string EndOfLevelStats        = "EndOfLevelStats";
	public static string EndOfLevelHeroesStats  = "EndOfLevelHeroesStats";
	public static string EndOfExpedition        = "EndOfExpedition";

	public static string AbandonExpedition      = "AbandonExpedition";

	public static string LevelStarted           = "LevelStarted";
	public static string LevelCompleted         = "LevelCompleted";
	public static string LevelFailed            = "LevelFailed";
	public static string LevelRetry             = "LevelRetry";
	
	/// <summary>
	/// Three values for one prompt: shown, cancelled and bought. The not-enough-currency setup
	/// prompt below follows the same pattern.
	/// </summary>
	public static string ReviveExpeditionMessage= "ReviveExpeditionMessage";
	public static string ReviveExpeditionCancel = "ReviveExpeditionCancel";
	public static string ReviveExpeditionBuy    = "ReviveExpeditionBuy";

	public static string MacGuffinPickup        = "MacGuffinPickup";
	public static string HeroDied               = "HeroDied";
	public static string ConsummableUsed        = "ConsummableUsed";
	public static string ConsummablePickedUp    = "ConsummablePickedUp";

	public static string HeroLoadout            = "HeroLoadout";
	public static string EquipmentUnlocked      = "EquipmentUnlocked";
	public static string TotalEquipmentCost     = "TotalEquipmentCost";
	public static string SetupNotEnoughCurrencyMessage  = "SetupNotEnoughCurrencyMessage";
	public static string SetupNotEnoughCurrencyCancel   = "SetupNotEnoughCurrencyCancel";
	public static string SetupNotEnoughCurrencyBuy      = "SetupNotEnoughCurrencyBuy";
	public static string ConsumableBought               = "ConsumableBought";
	public static string HeroHealingBought              = "HeroHealingBought";

	/// <summary>
	/// Unlike most names here, this value uses spaces and a dash-separated prefix, like the
	/// tutorial names below.
	/// </summary>
	public static string ResourcesAvailable     = "Level Prep - Resources Available";

	public static string ProfileCreated         = "ProfileCreated";

	public static string SkipTutorial           = "SkipTutorial";
	
	/// <summary>
	/// The level tutorial's steps carry their order in the value. Decimal numbers such as 6.1 to
	/// 6.3 mark sub-steps of one stage, so a new step needs a number that keeps this order.
	/// </summary>
	public static string TutorialLevelStart 	= "Tutorial - Level - Start";
	public static string Tutorial1Enter 		= "Tutorial - Level - 1 - Enter";
	public static string Tutorial2FireTrap 		= "Tutorial - Level - 2 - Fire Trap";
	public static string Tutorial3Loot 			= "Tutorial - Level - 3 - Loot";
	public static string Tutorial4Key 			= "Tutorial - Level - 4 - Key";
	public static string Tutorial5Door 			= "Tutorial - Level - 5 - Door";
	public static string Tutorial61Items 		= "Tutorial - Level - 6.1 - Items";
	public static string Tutorial62Secret 		= "Tutorial - Level - 6.2 - Secret";
	public static string Tutorial63WallBombed 	= "Tutorial - Level - 6.3 - Wall Bombed";
	public static string Tutorial7Warrior 		= "Tutorial - Level - 7 - Warrior";
	public static string Tutorial81CharSwitch 	= "Tutorial - Level - 8.1 - Char Switch";
	public static string Tutorial82Archer 		= "Tutorial - Level - 8.2 - Archer";
	public static string Tutorial9Mage 			= "Tutorial - Level - 9 - Mage";
	public static string Tutorial10Exit1 		= "Tutorial - Level - 10 - Exit1";
	public static string Tutorial11Saw1 		= "Tutorial - Level - 11 - Saw1";
	public static string Tutorial12MacGuffin 	= "Tutorial - Level - 12 - MacGuffin";
	public static string Tutorial13MGPickup 	= "Tutorial - Level - 13 - MG Pickup";
	public static string Tutorial14Saw2 		= "Tutorial - Level - 14 - Saw2";
	public static string Tutorial15Exit2 		= "Tutorial - Level - 15 - Exit2";
	public static string TutorialSecretArea 	= "Tutorial - Level - Secret Area";
	
	/// <summary>
	/// Setup tutorial steps, numbered 1 to 5 after the start event, in the same naming scheme as
	/// the level tutorial.
	/// </summary>
	public static string TutorialSetupStart 	= "Tutorial - Setup - Start";
	public static string TutorialSetup1SwitchChar = "Tutorial - Setup - 1 - Switch Char";
	public static string TutorialSetup2Equip 	= "Tutorial - Setup - 2 - Equip";
	public static string TutorialSetup3Begin 	= "Tutorial - Setup - 3 - Start Expedition";
	public static string TutorialSetup4Unlock 	= "Tutorial - Setup - 4 - Unlock";
	public static string TutorialSetup5Visual 	= "Tutorial - Setup - 5 - Visual";
	
	public static string TutorialLevelPrep 		= "Tutorial - Level Prep";

	public static string StoreEntryPoint		= "StoreEntryPoint";
	public static string PurchaseStarted		= "PurchaseStarted";
	public static string PurchaseCancelled		= "PurchasedCancelled";
	public static string PurchaseCompleted		= "PurchaseCompleted";
}
