using System;
using UnityEngine;

/// <summary>
/// The level's state and escape timer. SystemLevelState runs the state machine on it; other
/// systems and GameScene set the state.
/// </summary>
public class LevelStateData : MonoBehaviour
{
	public event Action<LevelStateData> OnLevelStateChanged;

	protected LevelState levelState = LevelState.Exploring;
	protected bool hasNotified;

	/// <summary>
	/// Setting it notifies OnLevelStateChanged. The first assignment always notifies, so the level
	/// start (Exploring, the default) is announced; later ones only when the state really changes,
	/// so a second LevelFailed from the dying party does not end the level twice.
	/// </summary>
	public LevelState LevelState
	{
		get { return levelState; }
		set
		{
			if (hasNotified && value == levelState)
			{
				return;
			}
			levelState = value;
			hasNotified = true;
			if (OnLevelStateChanged != null)
			{
				OnLevelStateChanged(this);
			}
		}
	}

	public bool EscapeWasTriggered { get; set; }

	public float EscapeTimeRemaining { get; set; }
}
