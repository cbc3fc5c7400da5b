// Stand-in for UnityEngine.Renderer, MeshRenderer, Material and Shader: state only (nothing is drawn); material
// properties are kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;
        [System.NonSerialized] bool ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        // Like Unity, the first use gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                // The copy keeps the source's name, whereas Unity gives the instanced material an
                // " (Instance)" suffix.
                if (!ownMaterial && m_Material != null) { m_Material = new Material(m_Material); ownMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader) { name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        /// <summary>
        /// Vectors set here cannot be read back, since unlike Unity's Material this stub has no
        /// GetVector.
        /// </summary>
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
    }
}
