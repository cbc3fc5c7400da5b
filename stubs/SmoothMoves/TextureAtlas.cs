// Stand-in for SmoothMoves' TextureAtlas: no texture; an atlas name and its texture names with their GUIDs.
using System.Collections.Generic;

namespace SmoothMoves
{
    public class TextureAtlas
    {
        public string name;
        public List<string> textureNames = new List<string>();
        public List<string> textureGUIDs = new List<string>();

        public TextureAtlas() { }

        /// <summary>An atlas holding these textures; each GUID is "atlasName/textureName".</summary>
        public TextureAtlas(string name, params string[] textures)
        {
            this.name = name;
            foreach (string t in textures)
            {
                AddTexture(t, name + "/" + t);
            }
        }

        public void AddTexture(string textureName, string guid)
        {
            textureNames.Add(textureName);
            textureGUIDs.Add(guid);
        }

        /// <summary>The GUID of the named texture, "" if the atlas has none of that name.</summary>
        public string GetTextureGUIDFromName(string textureName)
        {
            int i = textureNames.IndexOf(textureName);
            return i >= 0 && i < textureGUIDs.Count ? textureGUIDs[i] : "";
        }

        /// <summary>The name of the texture with this GUID, "" if none.</summary>
        public string GetNameFromTextureGUID(string guid)
        {
            int i = textureGUIDs.IndexOf(guid);
            return i >= 0 && i < textureNames.Count ? textureNames[i] : "";
        }
    }
}
