// Stand-in for 2D Toolkit's (1.x) tk2dCamera: pixel-perfect orthographic view with its origin at the bottom-left; no drawing.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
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

    /// <summary>The visible size in world units (one per pixel): the pixel size of the camera's target texture, else of the Screen.</summary>
    public Vector2 ScaledResolution
    {
        get
        {
            Camera cam = ScreenCamera;
            RenderTexture target = cam != null ? cam.targetTexture : null;
            return target != null ? new Vector2(target.width, target.height) : new Vector2(Screen.width, Screen.height);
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
