/*
 * Resizes a sliced mana bar sprite in proportion to a mana ratio and hides its renderer at zero.
 * It relies on Awake caching that renderer from manaBarSprite.
 */
using UnityEngine;

public class StatusBarManaData : BaseComponent
{
    #region Inspector fields
    [SerializeField]
    protected tk2dSlicedSprite manaBarSprite;
    [SerializeField]
    protected int minManaBarWidth;
    [SerializeField]
    protected int maxManaBarWidth;
    #endregion

    #region Cached components
    private Renderer manaRenderer;
    #endregion

    public tk2dSlicedSprite ManaBarSprite
    {
        get { return manaBarSprite; }
    }

    public int MinManaBarWidth
    {
        get { return minManaBarWidth; }
    }

    public int MaxManaBarWidth
    {
        get { return maxManaBarWidth; }
    }

    public void SetMana(float manaRatio)
    {
        if (manaBarSprite == null)
        {
            return;
        }
        
        manaRatio = Mathf.Clamp01(manaRatio);
        
        // Zero hides the bar instead of showing it at the minimum width; the clamp above turns any
        // negative ratio into this case.
        if (manaRatio == 0)
        {
            if (manaRenderer.enabled)
            {
                manaRenderer.enabled = false;
            }
        }
        else
        {
            if (!manaRenderer.enabled)
            {
                manaRenderer.enabled = true;
            }
            Vector2 dimensions = manaBarSprite.dimensions;
            // With the Reset defaults of 8 and 80, a ratio of 0.25 gives 8 + 72 * 0.25 = 26, and a
            // ratio of 1 gives 80.
            float newWidth = minManaBarWidth + (maxManaBarWidth - minManaBarWidth) * manaRatio;
            if (dimensions.x != newWidth)
            {
                // The dimensions struct is a copy, so the new width only takes effect when
                // assigned back to the sprite.
                dimensions.x = newWidth;
                manaBarSprite.dimensions = dimensions;
            }
        }
    }

    public void SetVisible(bool visibility)
    {
        if (manaRenderer.enabled != visibility)
        {
            manaRenderer.enabled = visibility;
        }
    }

    #region MonoBehavior
    protected void Awake()
    {
        manaRenderer = manaBarSprite.renderer;
    }
    #endregion

    #region Reset
    protected void Reset()
    {
        manaBarSprite = null;
        minManaBarWidth = 8;
        maxManaBarWidth = 80;
    }
    #endregion
}
