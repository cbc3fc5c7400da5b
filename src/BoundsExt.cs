using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class BoundsExt
    {
        // The x, y extent of the bounds as a Rect.
        public static Rect ToRect(this Bounds bounds)
        {
            Vector3 min = bounds.min;
            Vector3 size = bounds.size;
            return new Rect(min.x, min.y, size.x, size.y);
        }
    }
}
