// Stand-in for 2D Toolkit's tk2dTiledSprite: no drawing; its size is `dimensions` (pixels) times scale.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
    [SerializeField] protected Vector2 _dimensions = new Vector2(50f, 50f);

    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

    protected override Vector2 UnscaledSize { get { return _dimensions; } }
}
