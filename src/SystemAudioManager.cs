/*
 * Plays level music cues through Wwise: it subscribes to the scene's level state data, and on each
 * state change it posts one event on this object, chosen by the new state and suffixed for the
 * current environment.
 */
using UnityEngine;

public class SystemAudioManager : BaseSystem
{
	public Environment currentEnvironment;
	
	protected LevelStateData levelState;
	
	protected override void RegisterDataEvents ()
	{
		base.RegisterDataEvents ();
		
		levelState = GameScene.Instance.FindLevelStateData();
		levelState.OnLevelStateChanged += OnLevelStateChanged;
	}
	
	protected override void UnregisterDataEvents ()
	{
		// levelState is set only once RegisterDataEvents has run, so this guard lets unregistering
		// go through even when registration never happened.
		if (levelState != null)
		{
			levelState.OnLevelStateChanged -= OnLevelStateChanged;	
		}
		
		base.UnregisterDataEvents ();
	}
	
	private void OnLevelStateChanged (LevelStateData data)
	{
		switch (data.LevelState)
		{
		case LevelState.Exploring:
				AkSoundEngine.PostEvent(GenerateEventName("Start_Eploration"), gameObject);
				break;
		case LevelState.Escaping:
				AkSoundEngine.PostEvent(GenerateEventName("Start_Stinger_Idol"), gameObject);
				break;
		case LevelState.LevelFailed:
				AkSoundEngine.PostEvent(GenerateEventName("Start_Fail"), gameObject);
				break;
		case LevelState.LevelCompleted:
				AkSoundEngine.PostEvent(GenerateEventName("Start_Victory"), gameObject);
				break;
		}
	}
	
	private string GenerateEventName(string name)
	{
		// For example, Caves turns Start_Victory into Start_Victory_CAV; an environment not listed
		// leaves the name unchanged.
		switch (currentEnvironment)
		{
		case Environment.Caves:
			return string.Format("{0}_{1}",name, "CAV");
		case Environment.Catacombs:
			return string.Format("{0}_{1}",name, "CAT");
		case Environment.Temple:
			return string.Format("{0}_{1}",name, "TEM");
		case Environment.Tower:
			return string.Format("{0}_{1}",name, "TOW");
		}
		return name;
	}
}
