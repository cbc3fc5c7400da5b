using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class tk2dSpriteExt
    {
        /// <summary>
        /// Scales the sprite so it is drawn at the given size (in the units of its source pixel size);
        /// a flipped axis stays flipped and z is kept.
        /// </summary>
        public static void SetSize(this tk2dBaseSprite sprite, Vector2 size)
        {
            Vector2 source = sprite.GetSourcePixelSize();
            Vector3 scale = sprite.scale;
            float x = source.x != 0f ? size.x / source.x : 0f;
            float y = source.y != 0f ? size.y / source.y : 0f;
            sprite.scale = new Vector3(scale.x < 0f ? -x : x, scale.y < 0f ? -y : y, scale.z);
        }
    }
}
