/*
 * Pulses a sprite's scale in game time. Each cycle grows it from minScale to maxScale over 0.4
 * seconds, shrinks it back over 0.4 seconds, and then queues the next cycle.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class SystemBounceSprite : BaseSystem
{
	// Data
	protected tk2dSprite sprite;
	protected Sequence sequence;

	public float minScale = 1f;
	public float maxScale = 1.25f;
	
	protected override void Awake ()
	{
		base.Awake ();
		sprite = GetComponent<tk2dSprite>();
		
		sequence = new Sequence(SequenceTimeSource.GameTime);
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable();		
		
		OnLoopComplete();		
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		
		// Cancelling on disable keeps a later OnEnable from starting a second loop beside the
		// first.
		sequence.CancelActions();
	}
	
	protected void OnLoopComplete ()
	{
		sequence.AddAction( 
							Actions.ScaleSpriteTimed (sprite, new Vector2(minScale, minScale), new Vector2(maxScale, maxScale), 0.4f).Then( 
							Actions.ScaleSpriteTimed (sprite, new Vector2(maxScale, maxScale), new Vector2(minScale, minScale), 0.4f).Then(
							Actions.UpdateOnce(OnLoopComplete))));		
	}
	
	private void Update ()
	{
		sequence.Update();
	}
}
