using UnityEngine;

/// <summary>
/// A bar showing current of max: a hero's health or an item's count. Its width runs from minWidth
/// to maxWidth with the ratio, an empty bar is hidden, and the settings pick its sprite.
/// </summary>
public class UnitHealthDisplay : MonoBehaviour
{
    /// <summary>The bar; the sliced sprite on this object when unset.</summary>
    public tk2dSlicedSprite bar;
    public float minWidth = 8f;
    public float maxWidth = 80f;

    protected tk2dSlicedSprite Bar
    {
        get
        {
            if (bar == null)
            {
                bar = GetComponent<tk2dSlicedSprite>();
            }
            return bar;
        }
    }

    public void SetHealthStatus(float current, float max, HealthDisplaySettings settings)
    {
        // 0 of 0 (no hero in that slot) shows an empty bar.
        float ratio = max > 0f ? Mathf.Clamp01(current / max) : 0f;
        Bar.renderer.enabled = ratio > 0f;
        Vector2 dimensions = Bar.dimensions;
        dimensions.x = minWidth + (maxWidth - minWidth) * ratio;
        Bar.dimensions = dimensions;
        int spriteId = settings != null ? settings.GetSpriteId(ratio) : -1;
        if (spriteId >= 0 && Bar.spriteId != spriteId)
        {
            Bar.spriteId = spriteId;
        }
    }
}
