/*
 * Picks a random prize into currentPrize and grants it later. GeneratePrize tries a consumable,
 * then hard currency, then falls back to soft currency. ApplyPrize adds the stored prize to the
 * player's inventory or currency and then replaces currentPrize. GeneratePrize must run before
 * ApplyPrize for a meaningful prize.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrizeDescription
{
	public PrizeType type; 
	public int quantity;
}

public class RandomPrizeGeneratorData : MonoBehaviour
{
	public TreasureCategoryDescription prizeSettings;
	
	public PrizeDescription currentPrize = new PrizeDescription();
	
	public void GeneratePrize() {
		
		// Only consumables below capacity are eligible, so a full inventory slot is never drawn.
		List<PrizeType> possibleConsumablePrizes = new List<PrizeType>();
		
		if (MainEngine.PlayerProgress.InventoryState.bombCount < MainEngine.ConsumableSettings.BombSettings.Capacity) {
			possibleConsumablePrizes.Add(PrizeType.Bomb);
		}
		if (MainEngine.PlayerProgress.InventoryState.healingPotionCount < MainEngine.ConsumableSettings.HealingPotionSettings.Capacity) {
			possibleConsumablePrizes.Add(PrizeType.HealingPotion);
		}
		if (MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount < MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity) {
			possibleConsumablePrizes.Add(PrizeType.ProtectionPotion);
		}
		
		// Each branch draws a fresh Random.value. With consumableDropRate 0.2 and
		// hardCurrencyDropRate 0.1, that gives 20% consumable, 0.8 × 0.1 = 8% hard currency and
		// 72% soft. If no consumable is eligible, the first branch always fails.
		if (prizeSettings.consumableDropRate > Random.value && possibleConsumablePrizes.Count > 0) {
			// The integer Random.Range excludes its maximum, so each eligible consumable is
			// equally likely.
			PrizeType prizeType = possibleConsumablePrizes[Random.Range(0, possibleConsumablePrizes.Count)];
			currentPrize.quantity = 1;
			currentPrize.type = prizeType;
       	}
       	else if (prizeSettings.hardCurrencyDropRate > Random.value) {
			currentPrize.quantity = 1;
			currentPrize.type = PrizeType.HardCurrency;
		}
		else {
			// Uniform between minimum and maximum, truncated, then rounded down to a multiple of
			// 5. For example, min 10, max 50 and value 0.37 give 24.8 → 24 → 20; a minimum of 12
			// can yield 10.
			currentPrize.quantity = (int)(Random.value * (prizeSettings.maximumSoftCurrencyDrop - prizeSettings.minimumSoftCurrencyDrop) + prizeSettings.minimumSoftCurrencyDrop);
			currentPrize.quantity = currentPrize.quantity - currentPrize.quantity % 5;
			currentPrize.type = PrizeType.SoftCurrency;
		}
	}
	
	
	public void ApplyPrize() {
		switch(currentPrize.type) {
		case PrizeType.Bomb:
			// Capacity is checked again because inventory can change between GeneratePrize and
			// ApplyPrize; a full slot gets no increment.
			if (MainEngine.PlayerProgress.InventoryState.bombCount < MainEngine.ConsumableSettings.BombSettings.Capacity) {
				++MainEngine.PlayerProgress.InventoryState.bombCount;
			}
			break;
		case PrizeType.HealingPotion:
			if (MainEngine.PlayerProgress.InventoryState.healingPotionCount < MainEngine.ConsumableSettings.HealingPotionSettings.Capacity) {
				++MainEngine.PlayerProgress.InventoryState.healingPotionCount;
			}
			break;
		case PrizeType.ProtectionPotion:
			if (MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount < MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity) {
				++MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount;
			}
			break;
		case PrizeType.HardCurrency:
			MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, currentPrize.quantity);
			break;
		case PrizeType.SoftCurrency:
			MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, currentPrize.quantity);
			break;
		}
		// A fresh PrizeDescription replaces the granted prize so the old prize is not left in
		// currentPrize.
		currentPrize = new PrizeDescription();
	}
}
