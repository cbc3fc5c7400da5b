/*
 * Keeps an ordered list of waypoint transforms. While the object is selected in the editor, it
 * draws a green cube at each waypoint and lines joining consecutive ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointPathData : MonoBehaviour
{
    [SerializeField] private List<Transform> waypoints;

    public List<Transform> Waypoints { get { return waypoints; } }

    public void OnDrawGizmosSelected() {
        Gizmos.color = Color.green;

        foreach (Transform waypoint in waypoints)
        {
            Gizmos.DrawCube(waypoint.position, Vector3.one * 10);
        }

        // Stopping at Count - 1 pairs each waypoint with the next one, without wrapping around.
        for (int ii = 0; ii < waypoints.Count - 1; ++ii)
        {
            Gizmos.DrawLine(waypoints[ii].position, waypoints[ii+1].position);
        }

        Gizmos.color = Color.white;        
    }
}
