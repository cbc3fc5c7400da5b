/*
 * Holds steering-style movement for a 2D object. Callers add forces to the steering accumulator
 * through Wander, Seek, Follow, SeparateFrom or StopMoving. ApplyPendingForces then limits the
 * steering, scales it by mass, adds it to velocity, caps velocity and clears steering. Pathfind
 * turns a level tile path into world points that SmoothPath thins, and while that path is active
 * ApplyPendingForces seeks each point in turn. Awake must run before Pathfind, SmoothPath or
 * StopMoving, because it creates the path list.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Transform))]
public class MovementData : BaseComponent {

	[SerializeField]
	protected float maxSpeed;

	[SerializeField]
	protected float maxSteeringForce;

	[SerializeField]
	protected float mass;

	protected Vector2 velocity;
	protected Vector2 steering;

	[SerializeField]
	protected bool allowCollisions;

	[SerializeField]
	protected float circleForwardDistance;

	[SerializeField]
	protected float cricleRadius;

	[SerializeField]
	protected float angleChange;

	[SerializeField]
	[CompactAttribute]
	protected Vector2 collisionCenter;

	[SerializeField]
	[CompactAttribute]
	protected Vector2 collisionSize;

	public MovementDataChangedHandler OnMaxSpeedChanged;

	public float MaxSpeed {
		get {return maxSpeed;}
		set {
			// Negative values are stored as zero, e.g. -3 becomes 0. The handler fires only when
			// the stored value changes, so assigning the same speed twice raises it once.
			float newMaxSpeed = Mathf.Max(0, value);
			if (newMaxSpeed != maxSpeed) {
				maxSpeed = newMaxSpeed;
				if (OnMaxSpeedChanged != null) {
					OnMaxSpeedChanged(this);
				}
			}
		}
	}

	public bool AllowCollisions {
		get {
			return this.allowCollisions;
		}
		set {
			allowCollisions = value;
		}
	}
	
	public float MaxSteeringForce {
		get {return maxSteeringForce;}
		set {maxSteeringForce = Mathf.Max(0, value);}
	}
	
	public Vector2 Velocity {
		get {return velocity;}
		set {velocity = value;}
	}
	
	public Vector2 SteeringForce {
		get {return steering;}
		set {steering = value;}
	}

	public void ResetSteering() {
		steering.Set(0,0);
	}
	
	/// <summary>
	/// This stays true while a path is being followed even with zero steering, so callers keep
	/// getting forces until the last point is reached.
	/// </summary>
	public bool HasPendingForces() {
		return steering != Vector2.zero || isPathFinding;
	}

	// Use this for initialization
	public void Awake () {
		pathToFollow = new List<Vector2>();
		isPathFinding = false;
	}

	public Vector2 CollisionCenter {
		get {return this.collisionCenter;}
		set {this.collisionCenter = value;}
	}

	public Vector2 CollisionSize {
		get {return this.collisionSize;}
		set {this.collisionSize = value;}
	}

	/// <summary>
	/// The centre is transformed as a point, but the size is transformed as a direction, which
	/// rotates it without applying scale; negative components are flipped so the Rect has positive
	/// width and height. For example, centre (10,20) and size (4,2) with no rotation give
	/// Rect(8,19,4,2).
	/// </summary>
	public Rect CollisionRect {
		get {
			Vector3 center = LocalTransform.TransformPoint(collisionCenter);
			Vector3 size = LocalTransform.TransformDirection(collisionSize);
			if (size.x < 0) {
				size.x = -size.x;
			}
			if (size.y < 0) {
				size.y = -size.y;
			}
			return new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
		}
	}

	/// <summary>
	/// This is the same rectangle shifted by one velocity step, for testing where the object will
	/// be after moving.
	/// </summary>
	public Rect CollisionRectWithVelocity {
		get {
			Vector3 center = LocalTransform.TransformPoint(collisionCenter);
			Vector3 size = LocalTransform.TransformDirection(collisionSize);
			center.x += velocity.x;
			center.y += velocity.y;
			if (size.x < 0) {
				size.x = -size.x;
			}
			if (size.y < 0) {
				size.y = -size.y;
			}
			return new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
		}
	}

	protected bool isPathFinding;
	protected Vector2 pathFindingEndPoint;
	protected List<Vector2> pathToFollow;

	public void Pathfind(Vector2 endPoint) {

		// A different destination drops the current path. Repeating the same destination while
		// pathfinding does nothing, so calling this every frame does not recompute the path.
		if (isPathFinding && endPoint != pathFindingEndPoint) {
			isPathFinding = false;
			pathToFollow.Clear();
		}
		if (!isPathFinding) {
			LevelTileData level = GameScene.Instance.FindLevelTileData();
			if (level == null) {
				Debug.LogError("No level found");
				return;
			}
			TilePosition startTile;
			Vector2 startPoint = this.transform.position;
			if (!level.GetTileFromWorldPosition(startPoint, out startTile)) {
				Debug.LogError("Out of level bounds!");
				return;
			}
			TilePosition endTile;
			if (!level.GetTileFromWorldPosition(endPoint, out endTile)) {
				Debug.LogError("Can't reach end");
				return;
			}

			List<TilePosition> path = level.FindPath(startTile, endTile);
			// The path starts at the current position, then each tile centre, then the exact end
			// point. If FindPath returns null, StopMoving clears the start point that was just
			// added.
			pathToFollow.Add(startPoint);
			if (path != null) {
				foreach (var tile in path) {
					pathToFollow.Add(level.GetTileCenter(tile));
				}
				pathToFollow.Add(endPoint);
				SmoothPath();
				pathFindingEndPoint = endPoint;
				isPathFinding = true;
			}
			else {
				StopMoving();
			}
		}
	}

	/// <summary>
	/// Greedy line-of-sight thinning: from an anchor, later points are skipped while the anchor can
	/// walk straight to them. Trace with P0..P4: P0→P2 is walkable and P0→P3 is not, so P2 is kept
	/// and becomes the anchor; P2→P4 is walkable, giving P0, P2, P4.
	/// </summary>
	public void SmoothPath() {
		if (pathToFollow.Count <= 2) {
			// no need to smooth a two-point path
			return;
		}
		LevelTileData level = GameScene.Instance.FindLevelTileData();
		List<Vector2> smoothPath = new List<Vector2>(pathToFollow.Count);
		int anchorIndex = 0;
		int testIndex = 2;
		smoothPath.Add(pathToFollow[anchorIndex]);
		while (testIndex < pathToFollow.Count) {
			if (level.RangeWalkableTest(pathToFollow[anchorIndex], pathToFollow[testIndex])) {
				++testIndex;
			}
			else {
				smoothPath.Add(pathToFollow[testIndex - 1]);
				anchorIndex = testIndex - 1;
				testIndex = anchorIndex + 2;
			}
		}
		// testIndex grows by exactly one each pass, so it ends at Count and this adds the final
		// point, the end point.
		smoothPath.Add(pathToFollow[testIndex - 1]);
		pathToFollow = smoothPath;
	}

	public void ApplyPendingForces() {
		if (isPathFinding) {
			Vector2 position = this.LocalTransform.position;
			// Points within 0.1 units are dropped, several in one call if they are bunched. An
			// empty list ends pathfinding.
			while (pathToFollow.Count > 0 && Vector2Ext.IsNear(position, pathToFollow[0], 0.1f)) {
				pathToFollow.RemoveAt(0);
			}
			if (pathToFollow.Count == 0) {
				isPathFinding = false;
			}
			else {
				Seek(pathToFollow[0]);
			}
		}
		// The force is limited before it is divided by mass, e.g. mass 2 halves it. A mass of zero
		// skips the division, so the steering applies unscaled.
		steering = Vector2Ext.Truncate(steering, maxSteeringForce);
		if (mass != 0.0 ) {
			steering *= 1 / mass;
		}
		
		velocity = velocity + steering;
		velocity = Vector2Ext.Truncate(velocity, maxSpeed);
		
		// Cleared so the next frame's forces accumulate from zero.
		steering.Set(0,0);
	}

	protected float wanderAngle;
	public float WanderAngle { get { return wanderAngle; } set { wanderAngle = value; } }
	
	/// <summary>
	/// Steers toward a point on a circle placed circleForwardDistance ahead along the velocity
	/// (along +x when nearly stopped), at wanderAngle around the circle. The angle is jittered
	/// after use, so the change applies to the next call.
	/// </summary>
	public void Wander () {
		Vector2 circleCenter = velocity;
		
		if (circleCenter.magnitude < 0.01f) {
			circleCenter.Set(1, 0);
		}
		else {
			circleCenter.Normalize();
		}
		circleCenter *= circleForwardDistance;
		
		Vector2 displacement;
		displacement.x = Mathf.Cos(wanderAngle) * cricleRadius;
		displacement.y = Mathf.Sin(wanderAngle) * cricleRadius;
		// Uniform jitter in ±angleChange/2; the Reset default of 0.78 gives at most ±0.39 radians
		// per call.
		wanderAngle += (Random.value * angleChange) - (angleChange * .5f);
		
		Vector2 wanderForce = displacement + circleCenter;
		steering += wanderForce;
	}

	public void StopMoving() {
		isPathFinding = false;
		pathToFollow.Clear();
		// Cancelling the velocity goes through the same limit and mass scaling in
		// ApplyPendingForces, so a fast object can take several calls to halt.
		steering -= velocity;
	}

	/// <summary>
	/// The desired velocity is the offset to the target, shortened to maxSpeed if longer. For
	/// example, a target 5 units away with maxSpeed 1 gives length 1. The force is desired minus
	/// current velocity.
	/// </summary>
	public void Seek(Vector2 target) {
		Vector2 desiredVelocity = target - (Vector2) LocalTransform.position;

		float dist = desiredVelocity.magnitude;

		if (dist > maxSpeed) {
			desiredVelocity = desiredVelocity * maxSpeed / dist;
		}
				
		Vector2 seekForce = desiredVelocity - velocity;
		steering += seekForce;
	}
	
	public void Follow(MovementData target, float followDistance) {
		
		Vector2 selfPosition = LocalTransform.position;
		Vector2 targetPosition = target.LocalTransform.position;
		float targetSpeed = target.velocity.magnitude;
		
		
		// Near a stopped target, this seeks a point followDistance from self along the line to the
		// target, or stops once within followDistance.
		if (targetSpeed < 0.1f) {
			Vector2 directToTarget = targetPosition - selfPosition;
			float distance = directToTarget.magnitude;
			if (distance > followDistance) {
				directToTarget = selfPosition + directToTarget * followDistance / distance;
				Seek(directToTarget);
			}
			else {
				this.StopMoving();
			}
		}
		else {
			// The target's velocity times followDistance/targetSpeed has length followDistance, so
			// this seeks a point that far behind a moving target. For example, velocity (2,0) and
			// distance 3 aim 3 units behind it.
			Vector2 predictedTargetPosition = targetPosition - target.velocity * (followDistance / targetSpeed);
			Seek(predictedTargetPosition);
		}
	}
	
	public void SeparateFrom(MovementData target, float separationDistance) {
		Vector2 awayFromTargetPos = (Vector2)LocalTransform.position - (Vector2)target.LocalTransform.position;
		float distance = awayFromTargetPos.magnitude;
		if (distance < separationDistance) {
			// The push is the overlap, capped at MaxSpeed. For example, separationDistance 5 at
			// distance 2 adds a force of length 3 away from the target.
			float distToMove = separationDistance - distance;
			distToMove = Mathf.Min(distToMove, this.MaxSpeed);
			Vector2 separationForce = awayFromTargetPos * distToMove / distance;
			steering += separationForce;
		}
	}
	
	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor, so these are inspector
	/// defaults.
	/// </summary>
	protected void Reset() {
		maxSpeed = 1;
		maxSteeringForce = 1;
		mass = 1;
		
		circleForwardDistance = 10;
		cricleRadius = 10;
		angleChange = 0.78f;

		collisionCenter = Vector2.zero;
		collisionSize = Vector2.one;
	}
	
	protected void OnDrawGizmos() {
		if (isPathFinding) {
			for (int a = 0; a < pathToFollow.Count; ++a) {
				// Path points are drawn 5 units toward the camera on z so the cubes and links show
				// in front of the level.
				Gizmos.DrawCube(((Vector3)pathToFollow[a]) + Vector3.forward * -5, Vector3.one * 10);
				if (a > 0) {
					Gizmos.DrawLine(((Vector3)pathToFollow[a]) + Vector3.forward * -5, ((Vector3)pathToFollow[a - 1]) + Vector3.forward * -5);
				}
			}
		}
	}

	protected void OnDrawGizmosSelected() {
		Gizmos.color = new Color(0.62f, 0.12f, 0.93f);
		Vector3 center = LocalTransform.TransformPoint(collisionCenter);
		Vector3 size = LocalTransform.TransformDirection(collisionSize);
		// A fixed depth of 15 gives the flat rectangle a visible wire box; the colour is restored
		// afterward.
		size.z = 15;
		Gizmos.DrawWireCube(center, size);
		Gizmos.color = Color.white;
	}
}
