using System;
using UnityEngine;

/// <summary>
/// Controls the randomized torch light effect for the Adventurer group.
/// </summary>
[RequireComponent(typeof(FogVisionData))]
[RequireComponent(typeof(TorchData))]
public class SystemAdventurerTorch : BaseSystem
{
	protected FogVisionData fogData;
	protected TorchData torchData;
	protected Sequence sequence;

	protected override void Awake()
	{
		base.Awake();
		sequence = new Sequence(SequenceTimeSource.GameTime);
		fogData = GetComponent<FogVisionData>();
		torchData = GetComponent<TorchData>();
		// The loop starts on the first sequence update, not inside Awake.
		sequence.AddAction(Actions.UpdateOnce(ActionStartLoop));
	}

	protected void ActionStartLoop()
	{
		// Each cycle cancels itself and queues the next, so AnimationRandomDuration is read again
		// for every rise and fall.
		sequence.CancelActions();

		sequence.AddAction(
			Actions.Interpolate(0.0f, 1.0f, torchData.AnimationRandomDuration, SetTorchRange)
			.Then(Actions.Interpolate(1.0f, 0.0f, torchData.AnimationRandomDuration, SetTorchRange)
					.Then(Actions.UpdateOnce(ActionStartLoop))));
	}

	protected void SetTorchRange(float progress)
	{
		// SmoothStep eases the range from MinRange at progress 0 to MaxRange at 1.
		fogData.Range = Mathf.SmoothStep(torchData.MinRange, torchData.MaxRange, progress);
	}

	protected void FixedUpdate()
	{
		// Advanced from FixedUpdate on game time.
		sequence.Update();
	}
}
