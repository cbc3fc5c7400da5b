using UnityEngine;

public class SystemBounce : BaseSystem
{
	protected Sequence sequence;
	public bool loop;
	public bool autoStart;
	
	public float loopBounceScale = 1.25f;
	public float loopDuration = 0.5f;
	
	protected override void Awake ()
	{
		base.Awake();	
		// Real time keeps the bounce running while game time is paused or scaled.
		sequence = new Sequence(SequenceTimeSource.RealTime);
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if (autoStart)
		{
			Bounce (loopBounceScale,loopDuration);
		}
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		// Pending bounces are dropped. With autoStart, re-enabling starts again from whatever
		// scale was left.
		sequence.CancelActions();
	}
	
	/// <summary>
	/// Each call queues one bounce from the current scale to a uniform bounceScale, e.g. 1.25 on
	/// both axes. With loop set, completion queues the next.
	/// </summary>
	public void Bounce (float bounceScale, float duration)
	{
		// NOTE: We don't really want to go back to the original scale just in case we stopped the animation in the middle of a bounce
		// when it got stopped, we'll want it to continue from that scale value to prevent discrepancies
		
		if (sequence == null)
		{
			sequence = new Sequence(SequenceTimeSource.RealTime);
		}
		
		sequence.AddAction(
			// Bounce up
			Actions.BounceTransformTimed ( transform, 
			                              		   new Vector2(transform.localScale.x, transform.localScale.y), 
												   Vector2.one * bounceScale,
												   duration
												 ).Then(
									Actions.UpdateOnce(OnBounceComplete)												 
								)
						);
	}
	
	protected void OnBounceComplete ()
	{
		if (loop)
		{
			Bounce (loopBounceScale, loopDuration);
		}
	}
	
	/// <summary>
	/// The sequence advances only here, so nothing animates while the component is disabled.
	/// </summary>
	private void Update ()
	{
		sequence.Update();
	}
}
