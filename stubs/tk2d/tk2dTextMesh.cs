// Stand-in for 2D Toolkit's tk2dTextMesh: no drawing; text shows (DisplayedText) after Commit, sizes come from the font's nominal metrics.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] protected string _text = "";
    [SerializeField] protected tk2dFontData _font;
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected Vector3 _scale = Vector3.one;
    [SerializeField] protected TextAnchor _anchor = TextAnchor.LowerLeft;
    [SerializeField] protected int _maxChars = 16;
    protected string displayedText = "";

    public string text { get { return _text; } set { _text = value ?? ""; } }
    public tk2dFontData font { get { return _font; } set { _font = value; } }
    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }
    /// <summary>The mesh shows at most this many characters.</summary>
    public int maxChars { get { return _maxChars; } set { _maxChars = Mathf.Max(value, 0); } }

    /// <summary>What the mesh shows: the text as of the last Commit, cut to maxChars.</summary>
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

    public void ForceBuild()
    {
        Commit();
    }

    /// <summary>Width (longest line) and height (line count) of a string in this mesh, times scale.</summary>
    public Vector2 GetMeshDimensionsForString(string str)
    {
        float cw = _font != null ? _font.charWidth : 0.5f;
        float lh = _font != null ? _font.lineHeight : 1f;
        string shown = str.Length > _maxChars ? str.Substring(0, _maxChars) : str;
        int longest = 0;
        string[] lines = shown.Split('\n');
        foreach (string line in lines)
        {
            longest = Mathf.Max(longest, line.Length);
        }
        return new Vector2(longest * cw * Mathf.Abs(_scale.x), lines.Length * lh * Mathf.Abs(_scale.y));
    }
}
