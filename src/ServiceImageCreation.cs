/*
 * Renders this object's camera once into an off-screen texture of the configured size and returns
 * the result as PNG bytes. Awake disables the camera, so it draws only when CreateImage asks it
 * to.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dCamera))]
[RequireComponent(typeof(Camera))]
public class ServiceImageCreation : BaseComponent
{
    public int imageWidth;
    public int imageHeight;

    protected Camera renderCamera;
    protected tk2dCamera renderCamera2D;

    protected void Awake()
    {
        renderCamera = GetComponent<Camera>();
        renderCamera2D = GetComponent<tk2dCamera>();
        renderCamera.enabled = false;
    }

    public byte[] CreateImage()
    {
        // Returns null when there is no camera or when either size is below one pixel.
        if (renderCamera == null || imageWidth < 1 || imageHeight < 1)
        {
            return null;
        }

        // we need orthographic camera
        renderCamera.orthographicSize = imageHeight / 2.0f;

        // store cleanly the originals
        RenderTexture prevRT = RenderTexture.active;

        // temporarily set my rendertextures
        RenderTexture newRT = RenderTexture.GetTemporary(imageWidth, imageHeight, 16, RenderTextureFormat.ARGB32);
        // ReadPixels copies from the active render texture, so the temporary one must be active
        // during the read. The previous one is restored afterwards.
        RenderTexture.active = newRT;

        Texture2D newTexture = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);
        renderCamera.targetTexture = newRT;
        renderCamera2D.UpdateCameraMatrix();  // we HAVE to do this so that the new camera position takes effect immediately
        renderCamera.Render();
        newTexture.ReadPixels(new Rect(0, 0, imageWidth, imageHeight), 0, 0);

        // unset my texture
        renderCamera.targetTexture = null;

        // rever to originals
        RenderTexture.active = prevRT;

        // Encoding is done first, and then the temporary render texture and the Texture2D are both
        // released on each call.
        byte[] data = newTexture.EncodeToPNG();
        RenderTexture.ReleaseTemporary(newRT);
        Destroy(newTexture);
        return data;
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Vector3 dimensions = new Vector3(imageWidth, imageHeight, 1);
        // In the editor, the box spans from the transform position by the image width and height.
        Gizmos.DrawWireCube(transform.position + (dimensions / 2), dimensions);
        Gizmos.color = Color.white;
    }
}
