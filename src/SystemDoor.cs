/*
 * Opens a door when its separate trigger object fires. A locked door consumes one level key to
 * open, and when no key is held it refuses with a message and a sound. actionSequence is advanced
 * on game time every frame.
 */
using System;
using UnityEngine;

public class SystemDoor : BaseSystem {
	private DoorData doorData;
	protected Sequence actionSequence;
	
	protected tk2dSprite doorSprite;
	
	protected override void Awake() {
		base.Awake();
		actionSequence = new Sequence(SequenceTimeSource.GameTime);
		doorData = GetComponent<DoorData>();
		doorSprite = GetComponent<tk2dSprite>();
	}
	
	protected override void RegisterDataEvents() {
		doorData.trigger.GetComponent<TriggerData>().OnTriggered += OnTriggered;
	}
	
	protected override void UnregisterDataEvents() {
		doorData.trigger.GetComponent<TriggerData>().OnTriggered -= OnTriggered;
	}
	
	protected void Update() {
		actionSequence.Update();
	}
	
	private void OnTriggerEnter(Collider other) {
	}
	
	protected void OnTriggered(TriggerData data) {
		// Ignored when the door is already open or the trigger's Triggered flag is false.
		if(doorData.IsOpen || !doorData.trigger.GetComponent<TriggerData>().Triggered) {
			return;
		}
		
		if(doorData.Type == DoorType.Locked) {
			// A locked door needs at least one key: with KeyCount 1 the count drops to 0 and the
			// door opens; with 0 the door stays shut and the refusal repeats on each trigger.
			if(GameScene.Instance.FindLevelStatsData().KeyCount < 1) {
				string message = LocalizationManager.String("ingame_locked");
				LocalScene.FloatingText.SpawnText(LocalTransform.GetPosition2D(), message, Fonts.TitleFont, Color.white, Vector2.up, 2, 0.75f);
				AkSoundEngine.SetSwitch("Door", "Locked", gameObject);
				AkSoundEngine.PostEvent("Play_Door", gameObject);
				return;
			}
			GameScene.Instance.FindLevelStatsData().KeyCount--;
			GameScene.Instance.FindLevelStatsData().LogEvent(GameplayEventInt.KeyUsed);
		}
		
		string openedMessage = LocalizationManager.String("ingame_doors");
		LocalScene.FloatingText.SpawnText(LocalTransform.GetPosition2D(), openedMessage, Fonts.TitleFont, Color.white, Vector2.up, 2, 0.75f);
		AkSoundEngine.SetSwitch("Door", "Open", gameObject);
		AkSoundEngine.PostEvent("Play_Door", gameObject);
		doorData.SetDoor(true);
		AchievementHelper.ReportProgress(AchievementHelper.OpenDoors, 1);
	}
}
