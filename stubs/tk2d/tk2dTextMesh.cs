// Stand-in for 2D Toolkit's tk2dTextMesh: no drawing; text shows (DisplayedText) after Commit.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] protected string _text = "";
    [SerializeField] protected tk2dFontData _font;
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected int _maxChars = 16;
    protected string displayedText = "";

    public string text { get { return _text; } set { _text = value ?? ""; } }
    public tk2dFontData font { get { return _font; } set { _font = value; } }
    public Color color { get { return _color; } set { _color = value; } }

    /// <summary>What the mesh shows: the text as of the last Commit, cut to _maxChars (tk2d's default 16).</summary>
    public string DisplayedText { get { return displayedText; } }

    protected void Awake()
    {
        Commit();
    }

    /// <summary>Rebuilds the (absent) mesh: the current text becomes the displayed text.</summary>
    public void Commit()
    {
        displayedText = _text.Length > _maxChars ? _text.Substring(0, _maxChars) : _text;
    }
}
