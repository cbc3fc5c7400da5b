// Stand-in for 2D Toolkit's tk2dFontData: no glyphs; a nominal character width and line height for text sizes.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
    /// <summary>Advance of every character, in world units at scale 1.</summary>
    public float charWidth = 0.5f;
    public float lineHeight = 1f;

    /// <summary>Makes a font (on its own GameObject that survives scene loads).</summary>
    public static tk2dFontData Create(string fontName, float charWidth, float lineHeight)
    {
        GameObject go = new GameObject(fontName);
        Object.DontDestroyOnLoad(go);
        tk2dFontData font = go.AddComponent<tk2dFontData>();
        font.charWidth = charWidth;
        font.lineHeight = lineHeight;
        return font;
    }
}
