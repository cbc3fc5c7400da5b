/*
 * Moves a sawblade back and forth along a straight track centred on its starting position. Awake
 * places end points A and B half a track length either side along the local right axis and puts
 * the blade at A. StartSequence waits startDelay, then loops A→B, pause, B→A, pause on a game-time
 * Sequence until StopSequence cancels it and snaps the blade back to A.
 */
using UnityEngine;

public class SawbladeTrackTrapData : MonoBehaviour {
	public int trackTileLength = 2;
	public float tileWidth = 80.0f;
	
	public float pointAtoBTime = 1.0f;
	public float pointBtoATime = 1.0f;

	public float pointAPauseTime = 0.5f;
	public float pointBPauseTime = 0.5f;
	
	public float startDelay;
	
	protected Vector2 pointA;
	protected Vector2 pointB;

	protected bool isSequenceRunning;

	public Sequence Sequence { get; protected set; }

	private void Awake() {
		Sequence = new Sequence(SequenceTimeSource.GameTime);
		// TransformDirection rotates without scaling, so the track length is trackTileLength ×
		// tileWidth regardless of scale. For example, 2 × 80 puts A and B 80 units either side of
		// the centre, 160 apart.
		pointA = transform.position2D() - (Vector2)transform.TransformDirection(Vector3.right) * trackTileLength * tileWidth / 2;
		pointB = transform.position2D() + (Vector2)transform.TransformDirection(Vector3.right) * trackTileLength * tileWidth / 2;
		transform.position2D(pointA);
	}
	
	public void StartSequence() {
		// The guard keeps repeated starts from running two loops; StopSequence resets it.
		if (!isSequenceRunning){
			this.Sequence.AddAction(Actions.Delay(startDelay).Then (Actions.UpdateOnce(ContinueLoop)));
			isSequenceRunning = true;
		}
	}

	protected void ContinueLoop() {
		// The B pause comes after reaching B and the A pause after returning to A, then the chain
		// re-queues itself.
		this.Sequence.AddAction(
			Actions.MoveToTimed(transform, pointB, pointAtoBTime).Then(
			Actions.Delay(pointBPauseTime).Then(
			Actions.MoveToTimed(transform, pointA, pointBtoATime).Then(
			Actions.Delay(pointAPauseTime).Then(
			Actions.UpdateOnce(ContinueLoop))))));
	}

	public void StopSequence() {
		this.Sequence.CancelActions ();
		transform.position2D(pointA);
		isSequenceRunning = false;
	}
}
