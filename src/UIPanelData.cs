using UnityEngine;

/// <summary>
/// Sizing settings of a UI panel, applied by SystemUIPanel to the panel's sliced, tiled or plain
/// sprite. Relative sizes are fractions of the UI camera's screen extents.
/// </summary>
public class UIPanelData : MonoBehaviour
{
	public bool		enableRelativeWidth;
	public float	relativeWidth = 1f;
	public bool		enableRelativeHeight;
	public float	relativeHeight = 1f;
	public bool		snapToPixels = true;

	protected tk2dSlicedSprite	slicedSprite;
	protected tk2dTiledSprite	tiledSprite;
	protected tk2dSprite		sprite;

	public tk2dSlicedSprite SlicedSprite
	{
		get { if (slicedSprite == null) slicedSprite = GetComponent<tk2dSlicedSprite>(); return slicedSprite; }
	}

	public tk2dTiledSprite TiledSprite
	{
		get { if (tiledSprite == null) tiledSprite = GetComponent<tk2dTiledSprite>(); return tiledSprite; }
	}

	public tk2dSprite Sprite
	{
		get { if (sprite == null) sprite = GetComponent<tk2dSprite>(); return sprite; }
	}

	/// <summary>
	/// The panel's current size (from the first sprite present: sliced, tiled, then plain), placed
	/// at the panel's position.
	/// </summary>
	public Rect GetRect()
	{
		Vector2 size = Vector2.zero;
		if (SlicedSprite != null)
		{
			size = SlicedSprite.dimensions;
		}
		else if (TiledSprite != null)
		{
			size = TiledSprite.dimensions;
		}
		else if (Sprite != null)
		{
			size = Sprite.GetBounds().size;
		}
		return new Rect(transform.position.x, transform.position.y, size.x, size.y);
	}
}
