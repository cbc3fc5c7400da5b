using UnityEngine;

/// <summary>
/// A McGuffin lying in the level. The MacGuffinDescriptionData on the same object holds which one
/// it is (GameScene sets its id from the level configuration).
/// </summary>
public class McGuffinData : MonoBehaviour
{
	[SerializeField]
	protected float pickupRange = 64f;
	protected bool isDiscovered;

	public float PickupRange
	{
		get { return pickupRange; }
	}

	/// <summary>
	/// Setting it to true is the pickup, done once: a real McGuffin (a known uid) is counted in
	/// the level stats, the other McGuffins can no longer be taken, this one leaves the level and
	/// the escape starts.
	/// </summary>
	public bool IsDiscovered
	{
		get { return isDiscovered; }
		set
		{
			if (!value || isDiscovered)
			{
				return;
			}
			isDiscovered = true;

			GameScene scene = GameScene.Instance;
			LevelStatsData stats = scene.FindLevelStatsData();
			MacGuffinDescriptionData description = GetComponent<MacGuffinDescriptionData>();
			if (description != null && MainEngine.MacGuffins.GetMacGuffin(description.id) != null)
			{
				stats.CollectedMacGuffinId = description.id;
				stats.LogEvent(GameplayEventInt.RealMcGuffinDiscovered);
				GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.MacGuffinPickup, false,
					"MacGuffin Id", description.id.ToString(),
					"Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex,
					"Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount);
			}

			foreach (McGuffinData mcGuffin in scene.FindLevelInfoData().McGuffins)
			{
				mcGuffin.enabled = false;
			}
			gameObject.SetActive(false);

			// Last, so the state's listeners see the stats above.
			scene.FindLevelStateData().LevelState = LevelState.Escaping;
		}
	}
}
