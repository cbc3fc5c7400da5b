using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    /// <summary>
    /// 2D helpers: the game moves things in x, y and uses z as the drawing depth.
    /// </summary>
    public static class TransformExt
    {
        public static Vector2 GetPosition2D(this Transform transform)
        {
            Vector3 position = transform.position;
            return new Vector2(position.x, position.y);
        }

        // Sets the world x, y; z (the depth) stays.
        public static void SetPosition2D(this Transform transform, Vector2 position)
        {
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }

        // Sets the local x, y; z stays.
        public static void SetLocalPosition2D(this Transform transform, Vector2 position)
        {
            transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
        }

        // Same as GetPosition2D / SetPosition2D, in the form the trap data use.
        public static Vector2 position2D(this Transform transform)
        {
            return transform.GetPosition2D();
        }

        public static void position2D(this Transform transform, Vector2 position)
        {
            transform.SetPosition2D(position);
        }

        // The world z.
        public static float GetDepth(this Transform transform)
        {
            return transform.position.z;
        }

        public static void SetDepth(this Transform transform, float depth)
        {
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x, position.y, depth);
        }

        public static void SetLocalDepth(this Transform transform, float depth)
        {
            Vector3 position = transform.localPosition;
            transform.localPosition = new Vector3(position.x, position.y, depth);
        }

        // The unit direction in x, y from this transform to the other (zero when they coincide).
        public static Vector3 DirectionTo(this Transform from, Transform to)
        {
            Vector2 direction = to.GetPosition2D() - from.GetPosition2D();
            return direction.normalized;
        }

        // The scene this transform belongs to (see MainEngine.FindParentScene).
        public static BaseScene FindParentScene(this Transform transform)
        {
            return MainEngine.FindParentScene(transform);
        }
    }
}
