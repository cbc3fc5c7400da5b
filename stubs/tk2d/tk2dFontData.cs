// Stand-in for 2D Toolkit's tk2dFontData: a font asset the game hands to text meshes; no glyphs.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}
