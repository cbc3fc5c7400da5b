/*
 * Draws an editor gizmo box of the set size and colour at the object's position, either always or
 * only while the object is selected, optionally with a line to its parent.
 */
using UnityEngine;

public class DebugDrawGizmos : MonoBehaviour {
	
	public Vector3 size;
	public Color color;
	public bool filled;

    public bool onlyWhenSelected = false;
	
    public bool lineToParent = false;

	public void OnDrawGizmos() 
	{ 
        if (!onlyWhenSelected) {
        	DrawGizmos();
        }
	}

    public void OnDrawGizmosSelected() 
    { 
        if (onlyWhenSelected) {
            DrawGizmos();
        }
    }

    protected virtual void DrawGizmos() {
	    // The previous gizmo colour is saved and restored at the end, so gizmos drawn afterwards
	    // keep their own colour.
	    Color oldColor = Gizmos.color;
        Gizmos.color = color;

        if (filled) {
   	        Gizmos.DrawCube(transform.position, size);
        } else {
            Gizmos.DrawWireCube(transform.position, size);
        }

        if (lineToParent && transform.parent != null)
        {
            Gizmos.DrawLine(transform.position, transform.parent.position);
        }

		Gizmos.color = oldColor;
    }
}
