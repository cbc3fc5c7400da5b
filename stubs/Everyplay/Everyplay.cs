// Stand-in for the Everyplay video-recording SDK (Everyplay.SharedInstance): nothing is recorded.
using UnityEngine;

public class Everyplay
{
	private static Everyplay sharedInstance;
	public static Everyplay SharedInstance { get { return sharedInstance ?? (sharedInstance = new Everyplay()); } }

	// With nothing recorded, a length cap and recording metadata have nothing to apply to.
	public void SetMaxRecordingMinutesLength(int minutes) { }
	public void SetMetadata(string key, object value) { Debug.Log("[Everyplay] metadata " + key + " = " + value + " (not recording)"); }

	/// <summary>Recording is not available here, so it never starts.</summary>
	public void StartRecording() { Debug.Log("[Everyplay] recording is not available"); }
	public void StopRecording() { }
	public void PauseRecording() { }
	public bool IsRecording() { return false; }

	/// <summary>There is never a recording to play.</summary>
	public void PlayLastRecording() { Debug.Log("[Everyplay] no recording to play"); }
}
