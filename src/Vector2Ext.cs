using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class Vector2Ext
    {
        // True when a and b are at most tolerance apart.
        public static bool IsNear(this Vector2 a, Vector2 b, float tolerance)
        {
            return (a - b).sqrMagnitude <= tolerance * tolerance;
        }

        // The vector shortened to maxLength when it is longer, otherwise unchanged.
        public static Vector2 Truncate(this Vector2 vector, float maxLength)
        {
            if (vector.sqrMagnitude > maxLength * maxLength)
            {
                return vector.normalized * maxLength;
            }
            return vector;
        }
    }
}
