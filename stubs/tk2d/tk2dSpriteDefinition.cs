// Stand-in for 2D Toolkit's tk2dSpriteDefinition: no art, only a sprite's name and its untrimmed size.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    /// <summary>Untrimmed source size (pixels, which are world units at scale 1). Default 1x1.</summary>
    public Vector2 size = Vector2.one;

    public tk2dSpriteDefinition(string name, Vector2 size) { this.name = name; this.size = size; }
}
