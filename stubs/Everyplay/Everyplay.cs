// Stand-in for the Everyplay video-recording SDK (Everyplay.SharedInstance): nothing is recorded.
using System.Collections.Generic;
using UnityEngine;

public class Everyplay
{
	private static Everyplay sharedInstance;
	public static Everyplay SharedInstance { get { return sharedInstance ?? (sharedInstance = new Everyplay()); } }

	/// <summary>The cap set by SetMaxRecordingMinutesLength (0 until set).</summary>
	public int MaxRecordingMinutesLength { get; private set; }
	/// <summary>Metadata set for the next recording.</summary>
	public readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();

	public void SetMaxRecordingMinutesLength(int minutes) { MaxRecordingMinutesLength = minutes; }
	public void SetMetadata(string key, object value) { Metadata[key] = value; }

	/// <summary>Recording is not available here, so it never starts.</summary>
	public void StartRecording() { Debug.Log("[Everyplay] recording is not available"); }
	public void StopRecording() { }
	public void PauseRecording() { }
	public bool IsRecording() { return false; }

	/// <summary>There is never a recording to play.</summary>
	public void PlayLastRecording() { Debug.Log("[Everyplay] no recording to play"); }
}
