// Stand-in for SmoothMoves' TextureAtlas: no texture; its texture names with their GUIDs.
using System.Collections.Generic;

namespace SmoothMoves
{
    public class TextureAtlas
    {
        public List<string> textureNames = new List<string>();
        public List<string> textureGUIDs = new List<string>();

        /// <summary>The GUID of the named texture, "" if the atlas has none of that name.</summary>
        public string GetTextureGUIDFromName(string textureName)
        {
            int i = textureNames.IndexOf(textureName);
            return i >= 0 && i < textureGUIDs.Count ? textureGUIDs[i] : "";
        }
    }
}
