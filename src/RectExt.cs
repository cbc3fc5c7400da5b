using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class RectExt
    {
        // True when the two rects overlap (rects that only touch do not).
        public static bool Intersects(this Rect a, Rect b)
        {
            return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
        }
    }
}
