/*
 * Keeps this object's tiled sprite as wide as parentPanelSprite minus widthPadding, checked every
 * frame and also in edit mode. For example, a panel width of 300 with padding 20 gives 280.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SystemAdjustTitleBarWidth : BaseSystem
{
    public tk2dSlicedSprite parentPanelSprite;

    public float widthPadding;

    protected tk2dTiledSprite tiledSprite;

    protected override void Awake()
    {
        base.Awake();

        tiledSprite = GetComponent<tk2dTiledSprite>();
    }

    void Update()
    {
        if (parentPanelSprite == null || tiledSprite == null)
        {
            return;
        }

        var newWidth = parentPanelSprite.dimensions.x - widthPadding;
        // Assigns only when the width differs, leaving the height unchanged.
        if (tiledSprite.dimensions.x != newWidth)
        {
            tiledSprite.dimensions = new Vector2(newWidth, tiledSprite.dimensions.y);
        }
    }
}
