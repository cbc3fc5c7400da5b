// Stand-in for 2D Toolkit's (1.x) tk2dCamera: pixel-perfect orthographic view with its origin at the bottom-left; no drawing.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    /// <summary>Used when the Screen reports no size.</summary>
    public int nativeResolutionWidth = 1024;
    public int nativeResolutionHeight = 768;
    /// <summary>World units per screen pixel are 1 / zoomScale.</summary>
    public float zoomScale = 1f;
    public bool viewportClippingEnabled = false;
    /// <summary>Clipping region (x, y, width, height) in world units relative to the camera.</summary>
    public Vector4 viewportRegion = new Vector4(0f, 0f, 100f, 100f);

    protected Camera unityCamera;

    /// <summary>The Unity camera this tk2dCamera drives.</summary>
    public Camera ScreenCamera
    {
        get
        {
            if (unityCamera == null) { unityCamera = GetComponent<Camera>(); }
            return unityCamera;
        }
    }

    /// <summary>
    /// The visible size in world units: the pixel size of the camera's target texture, else of the Screen
    /// (else the native resolution), divided by zoomScale.
    /// </summary>
    public Vector2 ScaledResolution
    {
        get
        {
            Camera cam = ScreenCamera;
            RenderTexture target = cam != null ? cam.targetTexture : null;
            float w = target != null ? target.width : (Screen.width > 0 ? Screen.width : nativeResolutionWidth);
            float h = target != null ? target.height : (Screen.height > 0 ? Screen.height : nativeResolutionHeight);
            float z = zoomScale > 0f ? zoomScale : 1f;
            return new Vector2(w / z, h / z);
        }
    }

    /// <summary>
    /// The visible area relative to the camera position, as tk2d 1.x gives it: x, y is the top-left corner
    /// (0, height) and the height is negative, so Rect(0, h, w, -h).
    /// </summary>
    public Rect ScreenExtents
    {
        get
        {
            Vector2 r = ScaledResolution;
            return new Rect(0f, r.y, r.x, -r.y);
        }
    }

    /// <summary>Applies the view to the Unity camera now: orthographic, half the scaled height.</summary>
    public void UpdateCameraMatrix()
    {
        Camera cam = ScreenCamera;
        if (cam == null)
        {
            return;
        }
        cam.orthographic = true;
        cam.orthographicSize = ScaledResolution.y / 2f;
        cam.centerOffset = ScaledResolution / 2f;
    }

    protected void Awake()
    {
        UpdateCameraMatrix();
    }

    protected void LateUpdate()
    {
        UpdateCameraMatrix();
    }
}
