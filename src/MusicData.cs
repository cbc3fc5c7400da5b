/*
 * Starts or stops music through MainEngine using configured event names. On scene activation or
 * deactivation, it does so only when the matching flag is set.
 */
using UnityEngine;

public class MusicData : MonoBehaviour {

	public string musicStartEventName;
	public string musicStopEventName;
	public bool stopOnSceneExit;
	public bool startOnSceneStart = true;
	
	void Start () {
	}

	// user interface
	public void StartMusic() {
		MainEngine.StartMusic(musicStartEventName);
	}
	
	public void StopMusic() {
		MainEngine.StopMusic(musicStopEventName);
	}
	
	// event handling
	private void OnSceneActivated() {
		if (!startOnSceneStart) {
			return;
		}
		StartMusic();
	}
	
	void Update () {
	}
	
	private void OnSceneDeactivated() {
		if (!stopOnSceneExit) {
			return;
		}
		StopMusic();
	}
}
