/*
 * Tracks which waypoint of a WaypointPathData an object is heading toward. Awake starts it at
 * initialWaypointIndex, and advancing wraps from the last waypoint back to the first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolData : MonoBehaviour {
	
	[SerializeField]
	protected WaypointPathData waypointPath;
	
	[SerializeField]
	protected int initialWaypointIndex;
	
	protected int activeWaypointIndex;
	
	public WaypointPathData WaypointPath {
		get {
			return waypointPath;
		}
	}
	
	public Transform ActiveWaypoint {
		get {
			List<Transform> waypointList = waypointPath.Waypoints;
			// An index set out of range through ActiveWaypointIndex, negative or past the end,
			// yields null rather than throwing.
			if (activeWaypointIndex < 0 || activeWaypointIndex >= waypointList.Count) {
				return null;
			}
			return waypointList[activeWaypointIndex];
		}
	}
	
	public void AdvanceNextWaypoint() {
		// Wraps with modulo, e.g. with four waypoints index 3 becomes 0.
		activeWaypointIndex = (activeWaypointIndex + 1) % waypointPath.Waypoints.Count;
	}

	public int ActiveWaypointIndex {
		get {return activeWaypointIndex;}
		set {activeWaypointIndex = value;}
	}
		
	protected void Awake() {
		if (waypointPath == null) {
			Debug.LogWarning("PatrolData is missing waypointPath for " + name);
		}
		activeWaypointIndex = initialWaypointIndex;
	}
}
