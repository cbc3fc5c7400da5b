using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Counts what happened in the level: gameplay events, keys held, coins picked up, the McGuffin
/// taken, time spent exploring and escaping, and whether the exit has been found.
/// </summary>
public class LevelStatsData : MonoBehaviour
{
	public event Action<LevelStatsData> OnCoinCountChanged;
	public event Action<LevelStatsData> OnKeyCountChanged;
	public event Action OnExitDiscovered;

	protected Dictionary<GameplayEventInt, int> intEvents = new Dictionary<GameplayEventInt, int>();
	protected Dictionary<GameplayEventFloat, float> floatEvents = new Dictionary<GameplayEventFloat, float>();
	protected int keyCount;
	protected bool isExitDiscovered;

	/// <summary>Coins picked up in this level (the CoinsCollected counter).</summary>
	public int CoinCount
	{
		get { return GetValue(GameplayEventInt.CoinsCollected); }
	}

	/// <summary>Keys held; picked keys add one, opened doors use one.</summary>
	public int KeyCount
	{
		get { return keyCount; }
		set
		{
			if (value != keyCount)
			{
				keyCount = value;
				if (OnKeyCountChanged != null)
				{
					OnKeyCountChanged(this);
				}
			}
		}
	}

	/// <summary>Uid of the real McGuffin taken in this level, 0 when none.</summary>
	public int CollectedMacGuffinId { get; set; }

	public float ExploringTime { get; set; }
	public float EscapingTime { get; set; }

	/// <summary>Becomes true once; the first time raises OnExitDiscovered.</summary>
	public bool IsExitDiscovered
	{
		get { return isExitDiscovered; }
		set
		{
			if (value && !isExitDiscovered)
			{
				isExitDiscovered = true;
				if (OnExitDiscovered != null)
				{
					OnExitDiscovered();
				}
			}
		}
	}

	public void LogEvent(GameplayEventInt gameplayEvent, int amount = 1)
	{
		intEvents[gameplayEvent] = GetValue(gameplayEvent) + amount;
		if (gameplayEvent == GameplayEventInt.CoinsCollected && OnCoinCountChanged != null)
		{
			OnCoinCountChanged(this);
		}
	}

	public void LogEvent(GameplayEventFloat gameplayEvent, float value)
	{
		float current;
		floatEvents.TryGetValue(gameplayEvent, out current);
		floatEvents[gameplayEvent] = current + value;
	}

	/// <summary>The counter's value; 0 for an event never logged.</summary>
	public int GetValue(GameplayEventInt gameplayEvent)
	{
		int value;
		intEvents.TryGetValue(gameplayEvent, out value);
		return value;
	}

	/// <summary>
	/// Analytics parameters for the end of the level: the outcome, the times and every counter.
	/// </summary>
	public Dictionary<string, string> GetEndLevelStats(bool completed)
	{
		Dictionary<string, string> stats = new Dictionary<string, string>();
		stats.Add("Level Completed?", completed.ToString());
		stats.Add("Exploring Time", ExploringTime.ToString("0.0", CultureInfo.InvariantCulture));
		stats.Add("Escaping Time", EscapingTime.ToString("0.0", CultureInfo.InvariantCulture));
		foreach (GameplayEventInt gameplayEvent in Enum.GetValues(typeof(GameplayEventInt)))
		{
			stats.Add(gameplayEvent.ToString(), GetValue(gameplayEvent).ToString());
		}
		foreach (GameplayEventFloat gameplayEvent in Enum.GetValues(typeof(GameplayEventFloat)))
		{
			float value;
			floatEvents.TryGetValue(gameplayEvent, out value);
			stats.Add(gameplayEvent.ToString(), value.ToString("0.0", CultureInfo.InvariantCulture));
		}
		return stats;
	}
}
