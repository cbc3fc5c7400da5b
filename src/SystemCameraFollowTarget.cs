/*
 * Keeps the camera on the focus target each physics tick, offset by half the scaled resolution; a
 * 1024 by 768 resolution gives an offset of (-512, -384).
 */
using UnityEngine;

[RequireComponent(typeof(CameraFocusData), typeof(tk2dCamera))]
public class SystemCameraFollowTarget : MonoBehaviour 
{
	tk2dCamera tkCamera;
	CameraFocusData focusData;

	protected void Awake ()
	{
		tkCamera = GetComponent<tk2dCamera>();
		focusData = GetComponent<CameraFocusData>();
	}
	
	protected void Start ()
	{
		FixedUpdate ();
	}

	protected void FixedUpdate ()
	{	
		if (focusData.Target != null)
		{	
			Vector2 offset = tkCamera.ScaledResolution / -2;
			
			transform.position = focusData.Target.position + (Vector3)offset;	
		}
	}
}
