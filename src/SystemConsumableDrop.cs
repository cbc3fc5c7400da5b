/*
 * Handles the pickup of a consumable drop. When PickableData reports it picked, a sound plays, and
 * inside a game scene the drop's quantity is logged, shown as floating text, added to the saved
 * inventory up to the type's capacity and sent to analytics. The drop's GameObject is destroyed
 * afterwards in every case.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PickableData))]
[RequireComponent(typeof(ConsumableDropData))]
public class SystemConsumableDrop : BaseSystem {
	protected PickableData pickableData;
	protected ConsumableDropData consumableDropData;
	
	protected override void Awake() {
		base.Awake();
		pickableData = GetComponent<PickableData>();
		consumableDropData = GetComponent<ConsumableDropData>();
		// The pick handler is attached in Awake rather than in RegisterDataEvents, which is left
		// empty; it is removed in UnregisterDataEvents.
		pickableData.OnPicked += OnPicked;
	}
	
	protected override void RegisterDataEvents() {
	}
	
	protected override void UnregisterDataEvents() {
		pickableData.OnPicked -= OnPicked;
	}
	
	protected void OnPicked(PickableData data) {
		AkSoundEngine.PostEvent("Play_Collect_Generic", gameObject);
		// Outside a game scene the drop only plays its sound and is destroyed; nothing is added to
		// the inventory.
		if(GameScene.Instance != null) {
			GameScene.Instance.FindLevelStatsData().LogEvent(GameplayEventInt.ConsumableCollected, consumableDropData.quantity);
			switch(consumableDropData.type) {
			case ConsumableType.Bomb:
				LocalScene.FloatingText.SpawnText(LocalTransform.GetPosition2D(), "+" + consumableDropData.quantity.ToString() + " "
						+ LocalizationManager.String("bombs"), Fonts.SmallFont, consumableDropData.textColor, Vector2.up, 5, 1.5f);
				// The new count is clamped to the capacity: with capacity 5, 4 bombs held and a
				// drop of 3, the count becomes 5 and the extra 2 are lost.
				MainEngine.PlayerProgress.InventoryState.bombCount = Mathf.Min(
					MainEngine.PlayerProgress.InventoryState.bombCount + consumableDropData.quantity,
					MainEngine.ConsumableSettings.BombSettings.Capacity
				);
				break;
			case ConsumableType.HealthPotion:
				LocalScene.FloatingText.SpawnText(LocalTransform.GetPosition2D(), "+" + consumableDropData.quantity.ToString() + " "
						+ LocalizationManager.String("healing_potion"), Fonts.SmallFont, consumableDropData.textColor, Vector2.up, 5, 1.5f);
				MainEngine.PlayerProgress.InventoryState.healingPotionCount = Mathf.Min(
					MainEngine.PlayerProgress.InventoryState.healingPotionCount + consumableDropData.quantity,
					MainEngine.ConsumableSettings.HealingPotionSettings.Capacity
				);
				break;
			case ConsumableType.InvulnerabilityPotion:
				LocalScene.FloatingText.SpawnText(LocalTransform.GetPosition2D(), "+" + consumableDropData.quantity.ToString() + " "
						+ LocalizationManager.String("invulnerability_potion"), Fonts.SmallFont, consumableDropData.textColor, Vector2.up, 5, 1.5f);
				MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount = Mathf.Min(
					MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount + consumableDropData.quantity,
					MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity
				);
				break;
			}
			// The analytics event is sent for any type, including one that matches no case above.
			GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.ConsummablePickedUp,false,
					"Consumable Type", consumableDropData.type.ToString(),
					"Consumable Quantity", consumableDropData.quantity.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Level Name", GameScene.Instance.SceneData.SceneName,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount
			);
		}
		Destroy(gameObject);
	}
}
