/*
 * Plays a pickup sparkle on a sprite through a game-time Sequence. Awake hides the sprite at zero
 * scale, and StartEffect shows it and queues the animation.
 */
using UnityEngine;

public class PickupSparkleEffectData : MonoBehaviour {
	
	// public attributes
	public tk2dSprite sprite;
	
	public float scaleUpTime = 1.5f;
	public float delayTime = 1.5f;
	public float scaleDownTime = 1.5f;
	public float rotationAngle = 200;
	public float rotationTime = 5;
		
	private Sequence sequence;
	
	public Sequence Sequence { get { return sequence; }}
	
	// setup
	void Awake () {
		this.sequence = new Sequence(SequenceTimeSource.GameTime);
		
		sprite.scale = new Vector3 (0, 0, 1);	
		sprite.renderer.enabled = false;
	}
	
	// user interface
	public void StartEffect() {
		if (null == this.sprite) {
			Debug.LogWarning("Pickup Sparkle Effect sprite is null");
			return;
		}
		this.sprite.renderer.enabled = true;
		// grow the texture 
		sequence.AddAction(
		    Actions.Delay(0.0f)
			.Then(Actions.ScaleSpriteTimed(this.sprite, Vector2.zero, 3.6f * Vector2.one, this.scaleUpTime)
			      .Then(Actions.Delay(this.delayTime)
				        .Then(Actions.ScaleSpriteTimed(this.sprite, 3.6f * Vector2.one, Vector2.zero, this.scaleDownTime)
					          .Then(Actions.UpdateOnce(delegate {
						sprite.renderer.enabled = false;	
					})))),
	        Actions.RotateLocalTimed(this.sprite.transform, 0, this.rotationAngle, this.rotationTime)));
	}
}
