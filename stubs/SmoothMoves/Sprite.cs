// Stand-in for SmoothMoves' Sprite component: no drawing; the atlas and texture GUID it shows.
using UnityEngine;

namespace SmoothMoves
{
    public class Sprite : MonoBehaviour
    {
        public TextureAtlas atlas;
        public string textureGUID = "";

        public void SetAtlas(TextureAtlas newAtlas)
        {
            atlas = newAtlas;
        }
    }
}
