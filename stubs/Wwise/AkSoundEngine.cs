// Stand-in for Wwise's AkSoundEngine: no sound; events, states and switches are logged and kept for tests.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT { AK_Success = 1 }

public static class AkSoundEngine
{
	/// <summary>Every PostEvent call in order: the event name and the game object it was posted on.</summary>
	public static readonly List<(string Name, GameObject Target)> PostedEvents = new List<(string Name, GameObject Target)>();
	/// <summary>The current state of each state group (SetState).</summary>
	public static readonly Dictionary<string, string> States = new Dictionary<string, string>();
	/// <summary>Every SetSwitch call in order: switch group, value and game object.</summary>
	public static readonly List<(string Group, string Value, GameObject Target)> Switches = new List<(string Group, string Value, GameObject Target)>();

	private static uint lastPlayingId;

	/// <summary>Records the event and returns a new playing id (never 0, Wwise's invalid id).</summary>
	public static uint PostEvent(string eventName, GameObject gameObject)
	{
		PostedEvents.Add((eventName, gameObject));
		Debug.Log("[Wwise] PostEvent " + eventName + " on " + (gameObject != null ? gameObject.name : "null"));
		return ++lastPlayingId;
	}

	public static AKRESULT SetState(string stateGroup, string state)
	{
		States[stateGroup] = state;
		Debug.Log("[Wwise] SetState " + stateGroup + " = " + state);
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
	{
		Switches.Add((switchGroup, switchState, gameObject));
		Debug.Log("[Wwise] SetSwitch " + switchGroup + " = " + switchState + " on " + (gameObject != null ? gameObject.name : "null"));
		return AKRESULT.AK_Success;
	}

	public static void StopAll(GameObject gameObject)
	{
		Debug.Log("[Wwise] StopAll on " + (gameObject != null ? gameObject.name : "null"));
	}

	/// <summary>Forgets everything recorded (for tests).</summary>
	public static void Reset()
	{
		PostedEvents.Clear();
		States.Clear();
		Switches.Clear();
	}
}
