/*
 * Resizes the panel's sprite every frame, in the editor as well, either to the sprite's own size
 * or to fractions of the UI camera's screen extents. The size is read from the first present of
 * the sliced, tiled or plain sprite. Relative overrides and pixel rounding are then applied, and
 * the result is written back only when a value differs.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIPanelData))]
public class SystemUIPanel : BaseSystem {

	protected UIPanelData panelData;
	/// <summary>
	/// Fetched on first use and cached.
	/// </summary>
	protected UIPanelData PanelData {
		get {
			if(panelData == null) {
				panelData = GetComponent<UIPanelData>();
			}
			return panelData;
		}
	}
	
	protected override void Start() {
		base.Start();
		Update();
	}

	private void Update() {
		if(PanelData == null) {
			return;
		}
		float width = 0f;
		float height = 0f;
		if(PanelData.SlicedSprite != null) {
			width = PanelData.SlicedSprite.dimensions.x;
			height = PanelData.SlicedSprite.dimensions.y;
		} else if(PanelData.TiledSprite != null) {
			width = PanelData.TiledSprite.dimensions.x;
			height = PanelData.TiledSprite.dimensions.y;
		} else if(PanelData.Sprite != null) {
			width = PanelData.Sprite.GetBounds().size.x;
			height = PanelData.Sprite.GetBounds().size.y;
		}

		if(PanelData.enableRelativeWidth && LocalScene != null && LocalScene.FindTkCameraUI() != null) {
			// Example: relativeWidth 0.5 on a screen extent 1024 wide gives 512; the height is
			// negated, as with other extent heights here.
			width = PanelData.relativeWidth * LocalScene.FindTkCameraUI().ScreenExtents.width;
		}
		if(PanelData.enableRelativeHeight && LocalScene != null && LocalScene.FindTkCameraUI() != null) {
			height = PanelData.relativeHeight * -LocalScene.FindTkCameraUI().ScreenExtents.height;
		}

		if(PanelData.snapToPixels) {
			width = Mathf.Round(width);
			height = Mathf.Round(height);
		}

		// Writes happen only when a dimension differs, so a panel whose size is stable is left
		// untouched each frame.
		if(PanelData.SlicedSprite != null && (PanelData.SlicedSprite.dimensions.x != width || PanelData.SlicedSprite.dimensions.y != height)) {
			PanelData.SlicedSprite.dimensions = new Vector2(width, height);
		} else if(PanelData.TiledSprite != null && (PanelData.TiledSprite.dimensions.x != width || PanelData.TiledSprite.dimensions.y != height)) {
			PanelData.TiledSprite.dimensions = new Vector2(width, height);
		} else if(PanelData.Sprite != null && (PanelData.Sprite.GetBounds().size.x != width || PanelData.Sprite.GetBounds().size.y != height)) {
			PanelData.Sprite.SetSize(new Vector2(width, height));
		}
	}
}
