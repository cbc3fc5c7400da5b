/*
 * Stretches a vignette sprite to cover the UI screen. When the level enters the escaping state, it
 * shows the sprite and pulses it between that size and 1.25 times it. The pulse is a sequence that
 * re-queues itself on completion and is advanced by Update on game time; any other state hides the
 * renderer.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class SystemUIVignette : BaseSystem {
	private tk2dCamera uiCamera;
	private tk2dSprite sprite;
	private Sequence sequence;
	private float minScaleX;
	private float minScaleY;

	protected override void Awake() {
		base.Awake();
		uiCamera = LocalScene.FindUICamera().GetComponent<tk2dCamera>();
		sprite = GetComponent<tk2dSprite>();
		sequence = new Sequence(SequenceTimeSource.GameTime);
	}

	protected override void Start() {
		base.Start();
		if(uiCamera != null) {
			Rect bounds = sprite.GetBounds().ToRect();
			// Example: an extent 1024 wide over bounds 256 wide gives scale 4; these minimums are
			// the resting size of the pulse.
			minScaleX = uiCamera.ScreenExtents.width / bounds.width;
			minScaleY = -uiCamera.ScreenExtents.height / bounds.height;
			sprite.scale = new Vector3(minScaleX, minScaleY, 1f);
		}
	}
	
	protected override void RegisterDataEvents() {
		base.RegisterDataEvents();
		GameScene.Instance.FindLevelStateData().OnLevelStateChanged += OnLevelStateChanged;
	}
	
	protected override void UnregisterDataEvents() {
		LevelStateData levelState = GameScene.Instance.FindLevelStateData();
		if(levelState != null) {
			levelState.OnLevelStateChanged -= OnLevelStateChanged;
		}
		base.UnregisterDataEvents();
	}

	private void OnLevelStateChanged(LevelStateData data) {
		if(data.LevelState == LevelState.Escaping) {
			OnLoopComplete();
			this.renderer.enabled = (data.LevelState == LevelState.Escaping);
		} else {
			this.renderer.enabled = false;
		}
	}

	protected void Update() {
		sequence.Update();
	}

	protected void OnLoopComplete() {
		// Each cycle grows for 0.5 s, shrinks for 0.5 s, then queues itself again, so the pulse
		// never ends.
		sequence.AddAction(
			Actions.ScaleSpriteTimed(sprite, new Vector2(minScaleX, minScaleY), new Vector2(1.25f * minScaleX, 1.25f * minScaleY), 0.5f).Then(
				Actions.ScaleSpriteTimed(sprite, new Vector2(1.25f * minScaleX, 1.25f * minScaleY), new Vector2(minScaleX, minScaleY), 0.5f).Then(
					Actions.UpdateOnce(OnLoopComplete))));
	}
}
