/*
 * Keeps a unit's status bar parts in step with the bar's state: health and mana ratios, and a
 * difficulty marker based on the target unit's level. Each part is optional and is refreshed every
 * physics step, but only while the bar is visible. A visibility change toggles every present part
 * and refreshes them at once when the bar is shown.
 */
using UnityEngine;

[RequireComponent(typeof(StatusBarData))]
public class SystemUnitStatusBar : BaseSystem {
	protected StatusBarData statusBarData;
	protected StatusBarHealthData healthData;
	protected StatusBarManaData manaData;
	protected StatusBarMonsterDifficultyData monsterDifficultyData;

	protected override void Awake() {
		base.Awake();
		statusBarData = GetComponent<StatusBarData>();
		healthData = GetComponent<StatusBarHealthData>();
		manaData = GetComponent<StatusBarManaData>();
		monsterDifficultyData = GetComponent<StatusBarMonsterDifficultyData>();
	}

	protected override void Start() {
		base.Start();
	}

	protected override void RegisterDataEvents() {
		statusBarData.OnVisibilityChanged += OnStatusBarVisibilityChanged;
	}
		
	protected override void UnregisterDataEvents() {
		statusBarData.OnVisibilityChanged -= OnStatusBarVisibilityChanged;
	}

	protected void FixedUpdate() {
		// Hidden bars skip all work, so their values go stale until shown again.
		if(!statusBarData.IsVisible) {
			return;
		}
		UpdateStatusContent();
	}
	
	private void UpdateStatusContent() {
		if(healthData != null) {
			healthData.SetHealth(statusBarData.GetHealthRatio());
		}
		if(manaData != null) {
			manaData.SetMana(statusBarData.GetManaRatio());
		}
		if(monsterDifficultyData != null) {
			monsterDifficultyData.SetDifficultyByLevel(statusBarData.TargetUnit.UnitLevel, statusBarData.StatusContainer);
		}
	}
	
	private void OnStatusBarVisibilityChanged(StatusBarData status) {
		if(healthData != null) {
			healthData.SetVisible(statusBarData.IsVisible);
		}
		if(manaData != null) {
			manaData.SetVisible(statusBarData.IsVisible);
		}
		if(monsterDifficultyData != null) {
			monsterDifficultyData.SetVisible(statusBarData.IsVisible);
		}
		// Refreshing on show avoids displaying old values until the next physics step.
		if(statusBarData.IsVisible) {
			UpdateStatusContent();
		}
	}
}
