using UnityEngine;
using System;

// This component attempts to capture the current screen as a *.PNG in full size
// This component should be attached to a root GameObject
public class SystemImageGenerator : MonoBehaviour
{
    public Camera renderCamera;         // Camera to provide which area of overall 2D plane will be captured.
    public bool takeHiResShot;          // Take a high resolution screen shot (true) or not (false).
    public int width;                   // Width (in pixels) of the capture image.
    public int height;                  // Height (in pixels) of the capture image.

    // Called to initialize the component.
    public void Awake()
    {
        // Disabled so it draws only when Render() is called below, not every frame.
        renderCamera.enabled = false;
    }

    // Used to return a resonable, and unique, filenames for captured screen shots.
    public static string ScreenShotName(int width, int height)
    {
        // The timestamp is to the second, so two shots of the same size taken in the same second
        // overwrite each other.
        return string.Format("{0}/screen_{1}x{2}_{3}.png",
                             Application.persistentDataPath,
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    // Update the view and capture a hi res shot if requested.
    private void LateUpdate()
    {
        // Either the K key or the inspector flag requests a shot. The flag is cleared after the
        // capture, so each request writes one file.
        takeHiResShot |= Input.GetKeyDown("k");
        if (takeHiResShot)
        {
            // Orthographic size is half the visible height, so height / 2 maps one world unit to
            // one pixel: 1080 high gives 540.
            int showWidth = width;
            int showHeight = height;

            // Lets do the math to figure out exactly how much
            // we should re-adjust the orthographic size amount.
            renderCamera.orthographicSize = (float)showHeight / 2.0f;

            // ReadPixels reads from RenderTexture.active, so the previous active texture is saved
            // here and restored afterwards.
            RenderTexture temporaryTexture = RenderTexture.GetTemporary(showWidth, showHeight, 24);
            RenderTexture originalTexture = RenderTexture.active;
            renderCamera.targetTexture = temporaryTexture;
            Texture2D screenShot = new Texture2D(showWidth, showHeight, TextureFormat.RGB24, false);
            renderCamera.Render();
            RenderTexture.active = temporaryTexture;
            screenShot.ReadPixels(new Rect(0, 0, showWidth, showHeight), 0, 0);
            // The camera target is cleared and the active texture restored before the release, so
            // nothing still points at the released texture.
            renderCamera.targetTexture = null;
            RenderTexture.active = originalTexture;
            RenderTexture.ReleaseTemporary(temporaryTexture);

            // Created the capture
            byte[] bytes = screenShot.EncodeToPNG();
            string filename = ScreenShotName(showWidth, showHeight);
            System.IO.File.WriteAllBytes(filename, bytes);
            Destroy(screenShot);
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
            takeHiResShot = false;
        }
    }

    // Show an outline of the capture region for artist and modelers.
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // The box is width by height world units, which matches the capture when the size is
        // height / 2.
        Gizmos.DrawWireCube(renderCamera.transform.position, new Vector3(width, height, 1.0f));

        Gizmos.color = Color.white;

    }
}
