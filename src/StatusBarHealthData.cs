/*
 * Resizes a sliced health bar sprite in proportion to a health ratio and hides its renderer at
 * zero. SetHealth and SetVisible both use the renderer cached in Awake, so healthBarSprite must be
 * assigned before then.
 */
using UnityEngine;

public class StatusBarHealthData : BaseComponent
{
    #region Inspector fields
    [SerializeField]
    protected tk2dSlicedSprite healthBarSprite;   
    [SerializeField]
    protected int minHealthBarWidth;
    [SerializeField]
    protected int maxHealthBarWidth;
    #endregion

    #region Cached components
    private Renderer healthRenderer;
    #endregion

    public tk2dSlicedSprite HealthBarSprite 
    {
        get { return healthBarSprite; }
    }
    
    public int MinHealthBarWidth 
    {
        get { return minHealthBarWidth; }
    }

    public int MaxHealthBarWidth
    {
        get { return maxHealthBarWidth; }
    }
 
    public void SetHealth(float healthRatio) 
    {
        if (healthBarSprite == null)
        {
            return;
        }

        // Out-of-range ratios are pinned to 0..1, so overheal draws the full bar and negative
        // health hides it.
        healthRatio = Mathf.Clamp01(healthRatio);

        if (healthRatio == 0)
        {
            if (healthRenderer.enabled)
            {
                healthRenderer.enabled = false;
            }
        }
        else 
        {
            if (!healthRenderer.enabled)
            {
                healthRenderer.enabled = true;
            }
            Vector2 dimensions = healthBarSprite.dimensions;
            // Width is linear between the two limits. With the Reset defaults of 8 and 80, a ratio
            // of 0.5 gives 8 + 72 * 0.5 = 44. An empty bar is hidden rather than drawn at the
            // minimum width.
            float newWidth = minHealthBarWidth + (maxHealthBarWidth - minHealthBarWidth) * healthRatio;
            // dimensions is a struct copy, so the new width only takes effect when assigned back
            // to the sprite.
            if (dimensions.x != newWidth)
            {
                dimensions.x = newWidth;
                healthBarSprite.dimensions = dimensions;
            }
        }
    }

    public void SetVisible(bool visibility) 
    {
        if (healthRenderer.enabled != visibility)
        {
            healthRenderer.enabled = visibility;
        }        
    }

    #region MonoBehavior
    protected void Awake()
    {
        healthRenderer = healthBarSprite.renderer;
    }
    #endregion

    #region Reset
    protected void Reset()
    {
        healthBarSprite = null;
        minHealthBarWidth = 8;
        maxHealthBarWidth = 80;
    }
    #endregion
}
