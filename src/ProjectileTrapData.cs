/*
 * Fires a trap repeatedly on a game-time Sequence. StartSequence waits the TimedTrapData start
 * delay, and then each loop step calls ServiceTrap.AttackRange and re-queues itself after
 * timeInterval. This repeats until StopSequence cancels the actions. Awake derives the direction
 * and range from the attackMaxRangeDirection marker.
 */
using UnityEngine;

[RequireComponent(typeof(TimedTrapData))]
public class ProjectileTrapData : MonoBehaviour {
	
	public Transform attackMaxRangeDirection;
	public ProjectileData projectilePrefab;
	
	protected float range;
	protected Vector2 direction;
	
	protected TimedTrapData timeData;
	protected Sequence sequence;
	protected bool isSequenceRunning;

	protected ServiceTrap serviceTrap;
	
	public float Range { get { return range; } }
	public Vector2 Direction { get { return direction; } }
	public Sequence Sequence { get { return sequence; } }

	void Awake() {
		sequence = new Sequence(SequenceTimeSource.GameTime);
		serviceTrap = GetComponent<ServiceTrap> ();

		timeData = GetComponent<TimedTrapData>();

		// Direction uses only x and y, while range is the full 3D distance. For example, a marker
		// 240 units to the right at the same z gives direction (1,0) and range 240.
		direction = (attackMaxRangeDirection.position2D() - this.transform.position2D()).normalized;

		range = Mathf.Abs (Vector2.Distance (attackMaxRangeDirection.transform.position, this.transform.position));
	}

	public void StartSequence() {
		// The flag keeps a second call from stacking a parallel loop; StopSequence clears it so
		// the trap can be restarted.
		if (!isSequenceRunning){
		this.Sequence.AddAction(Actions.Delay(timeData.startDelay).Then (Actions.UpdateOnce(ContinueLoop)));
		isSequenceRunning = true;
		}
	}

	protected void ContinueLoop() {
		// Each pass queues a fresh chain that ends by calling this method again, which is what
		// makes the loop repeat.
		this.Sequence.AddAction(Actions.UpdateOnce (Arm).Then(Actions.Delay(timeData.timeInterval).Then(Actions.UpdateOnce(ContinueLoop))));
	}

	public void StopSequence() {
		this.Sequence.CancelActions ();
		isSequenceRunning = false;
	}

	protected void Arm() {

		serviceTrap.AttackRange ();
	}

	protected void Disarm() {

		serviceTrap.SetArmState(false);
	}

	void Start () {
	}
	
	void Update () {
	}
}
