/*
 * Outlines a tk2dCamera's visible area in the editor: a yellow box around the viewport region when
 * clipping is on, otherwise a grey box around the screen extents.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dCamera))]
public class Tk2dCameraDebug : MonoBehaviour {
	
	tk2dCamera tkCamera;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDrawGizmos ()
	{
		if (tkCamera == null) {
			tkCamera = GetComponent<tk2dCamera>();
		}
		if (tkCamera.viewportClippingEnabled) {
			Gizmos.color = Color.yellow;
		// The region's x and y are added as an offset, then half its width and height to reach the
		// box centre; region (0, 0, 200, 100) gives a centre at position + (100, 50).
		Gizmos.DrawWireCube(	tkCamera.transform.position 
								+ new Vector3(tkCamera.viewportRegion.x, tkCamera.viewportRegion.y, 0) 
								+  new Vector3(tkCamera.viewportRegion.z / 2, tkCamera.viewportRegion.w / 2, 0),
								new Vector3(tkCamera.viewportRegion.z,  tkCamera.viewportRegion.w, 0));
		} else {
			Gizmos.color = Color.gray;
			Gizmos.DrawWireCube(transform.position + (Vector3)tkCamera.ScreenExtents.center, new Vector3(tkCamera.ScreenExtents.width, tkCamera.ScreenExtents.height, 0));
		}


		Gizmos.color = Color.white;
	}
}
