using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class tk2dCameraExt
    {
        /// <summary>
        /// The world rect the camera sees: its screen extents around its position, with y up
        /// (xMin, yMax is the top-left corner).
        /// </summary>
        public static Rect GetVisibleRect(this tk2dCamera camera)
        {
            Rect extents = camera.ScreenExtents;
            Vector3 position = camera.transform.position;
            return Rect.MinMaxRect(
                position.x + Mathf.Min(extents.xMin, extents.xMax), position.y + Mathf.Min(extents.yMin, extents.yMax),
                position.x + Mathf.Max(extents.xMin, extents.xMax), position.y + Mathf.Max(extents.yMin, extents.yMax));
        }
    }
}
