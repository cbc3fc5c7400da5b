/*
 * Keeps on-screen pointers that aim from the party leader toward each McGuffin and, once the exit
 * is discovered, toward the exit. Start spawns one pointer per McGuffin, and the exit-discovered
 * event spawns the exit pointer. Update re-parents each pointer under the current leader every
 * frame. It then places the pointer on a ring around the leader, or hides it when there is no
 * leader or the target is near. Blink flips a shared flag through a timed sequence; while the flag
 * is off, pointers are hidden and left unplaced.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIScreenIndicatorsData))]
public class SystemUIMapIndicatorManager : BaseSystem {

	public UIMapIndicatorData mcGuffinIndicatorPrefab;
	public UIMapIndicatorData exitIndicatorPrefab;

	private UIScreenIndicatorsData indicatorsData;
	private List<UIMapIndicatorData> mcGuffinIndicators;
	private UIMapIndicatorData exitIndicator;

	private int blinkCount;
	/// <summary>
	/// Advanced only from Update, which runs the queued blink steps.
	/// </summary>
	private Sequence blinkSequence = new Sequence(SequenceTimeSource.GameTime);
	private bool blinkShow = true;

	private Transform LeaderPosition {
		get {
			if(GameScene.Instance.AdventurerParty.Leader != null) {
				return GameScene.Instance.AdventurerParty.Leader.transform;
			}
			return null;
		}
	}
	
	protected override void Awake() {
		base.Awake();
		mcGuffinIndicators = new List<UIMapIndicatorData>();
		indicatorsData = GetComponent<UIScreenIndicatorsData>();
	}

	protected override void RegisterDataEvents() {
		base.RegisterDataEvents();
		GameScene.Instance.FindLevelStateData().OnLevelStateChanged += OnLevelStateChanged;
		GameScene.Instance.FindLevelStatsData().OnExitDiscovered += OnExitDiscovered;
		
	}

	protected override void UnregisterDataEvents() {
		LevelStateData levelState = GameScene.Instance.FindLevelStateData();
		if(levelState != null) {
			levelState.OnLevelStateChanged -= OnLevelStateChanged;
		}
		LevelStatsData levelStats = GameScene.Instance.FindLevelStatsData();
		if(levelStats != null) {
			levelStats.OnExitDiscovered -= OnExitDiscovered;
		}
		base.UnregisterDataEvents();
	}

	private void OnLevelStateChanged(LevelStateData data) {
		switch(data.LevelState) {
		case LevelState.Escaping:
			// Turns off the renderers of the pointer and its pin; the GameObjects stay active.
			foreach(UIMapIndicatorData mcGuffin in mcGuffinIndicators) {
				mcGuffin.renderer.enabled = false;
				mcGuffin.pointerPin.renderer.enabled = false;
			}
			break;
		}
	}

	protected void OnExitDiscovered() {
		exitIndicator = Instantiate(exitIndicatorPrefab) as UIMapIndicatorData;
		exitIndicator.transform.parent = LeaderPosition;
		exitIndicator.transform.position = new Vector3(0f, 0f, -15f);
		ExitAreaData[] exitAreas = GameScene.Instance.FindExitAreaData();
		// If several exit areas have isExit set, the last one in the array becomes the target; if
		// none do, the target is not assigned here.
		foreach(ExitAreaData exitArea in exitAreas) {
			if(exitArea.isExit) {
				exitIndicator.target = exitArea.transform;
			}
		}
		exitIndicator.source = LeaderPosition;

		if(MainEngine.PlayerProgress.ExpeditionState.currentLevelPack != "tutorial") {
			GameScene.Instance.FindGameInterfaceController().NotificationLog.AppendNotification(GameScene.Instance.FindNotificationPool().exitFoundNotification);
		}
	}

	protected override void Start() {
		base.Start();
		foreach(McGuffinData mcGuffinTarget in GameScene.Instance.FindLevelInfoData().McGuffins) {
			UIMapIndicatorData mcGuffin = Instantiate(mcGuffinIndicatorPrefab) as UIMapIndicatorData;
			mcGuffin.transform.position = new Vector3(0f, 0f, -15f);
			mcGuffin.target = mcGuffinTarget.transform;
			mcGuffin.source = LeaderPosition;
			mcGuffinIndicators.Add(mcGuffin);
		}
		// Runs one Update right away so pointers are placed before the first frame draws.
		Update();
	}

	private void Update() {
		blinkSequence.Update();

		if(blinkShow) {
			if(exitIndicator != null) {
				exitIndicator.source = LeaderPosition;
				// Re-parented every frame because the leader can change; a null leader also
				// unparents the pointer.
				exitIndicator.transform.parent = LeaderPosition;
				if(exitIndicator.source == null) {
					exitIndicator.renderer.enabled = false;
					exitIndicator.pointerPin.renderer.enabled = false;
				} else {
					PositionIndicator(exitIndicator);
				}
			}
			for(int i = 0; i < mcGuffinIndicators.Count; ++i) {
				UIMapIndicatorData indicator = mcGuffinIndicators[i];
				// McGuffin pointers show only while the level state is the enum's zero value; any
				// other state hides them.
				LevelState levelState = GameScene.Instance.FindLevelStateData().LevelState;
				indicator.source = LeaderPosition;
				indicator.transform.parent = LeaderPosition;
				if(indicator.source == null || levelState != default(LevelState)) {
					indicator.gameObject.Hide();
				} else {
					PositionIndicator(indicator);
				}
			}
		}
	}

	/// <summary>
	/// Example: Blink(3, 0.2f) gives three hide/show cycles of 0.2 s hidden and 0.2 s shown, since
	/// BlinkNext counts down before it checks.
	/// </summary>
	public void Blink(int blinks, float speed) {
		blinkCount = blinks;
		BlinkNext(speed);
	}

	protected void BlinkNext(float speed) {
		--blinkCount;
		// Each round queues hide, wait, show, wait, then the next round; it stops once the count
		// drops below zero.
		if(blinkCount >= 0) {
			blinkSequence.AddAction(Actions.UpdateOnce(() => {
				BlinkHelper(false);
			}).Then(Actions.Delay(speed).Then(Actions.UpdateOnce(() => {
				BlinkHelper(true);
			}).Then(Actions.Delay(speed).Then(Actions.UpdateOnce(() => {
				BlinkNext(speed);
			}))))));
		}
	}

	/// <summary>
	/// Showing only sets the flag; pointers reappear when the next PositionIndicator call finds
	/// them far enough away.
	/// </summary>
	protected void BlinkHelper(bool show) {
		blinkShow = show;
		if(!show) {
			if(exitIndicator != null) {
				exitIndicator.gameObject.Hide();
			}
			foreach(UIMapIndicatorData indicator in mcGuffinIndicators) {
				indicator.gameObject.Hide();
			}
		}
	}
	
	private void PositionIndicator(UIMapIndicatorData indicator) {
		// Example: a screen height of 960 exceeds 640, so the radius is 960 / 2.8 ≈ 342.9 and
		// pointers hide within 514.3 units; at 640 the divisor is 2.4, giving 266.7 and 400.
		float screenHeight = -LocalScene.FindTkCameraUI().ScreenExtents.height;
		float viewRange = screenHeight > 640f ? 2.8f : 2.4f;
		float indicatorRadius = screenHeight / viewRange;
		Vector2 direction = new Vector2(indicator.target.position.x - indicator.source.position.x, indicator.target.position.y - indicator.source.position.y);
		if(Mathf.Abs(direction.magnitude) <= indicatorRadius * 1.5f) {
			indicator.gameObject.Hide();
		} else {
			indicator.gameObject.Show();
			direction.Normalize();
			// Set in the leader's local space, so the pointer sits on the ring in the target's
			// direction.
			indicator.transform.SetLocalPosition2D(indicatorRadius * direction);
		}
	}
}
