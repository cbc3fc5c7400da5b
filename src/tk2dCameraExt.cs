using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class tk2dCameraExt
    {
        /// <summary>
        /// The world rect the camera sees: its screen extents moved to its position, keeping their
        /// negative height (xMin, yMax is the bottom-left corner, the camera's position).
        /// </summary>
        public static Rect GetVisibleRect(this tk2dCamera camera)
        {
            Rect extents = camera.ScreenExtents;
            Vector3 position = camera.transform.position;
            return new Rect(position.x + extents.x, position.y + extents.y, extents.width, extents.height);
        }
    }
}
