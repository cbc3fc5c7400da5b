/*
 * Drives a unit's status bar: it links to a UnitStatsData target, reports health and mana as
 * ratios, and shows or hides the container sprite's renderer. Setting IsVisible raises
 * OnVisibilityChanged only on a real change. Awake caches the renderer, and Start forces one pass
 * through the setter so the renderer and the flag agree.
 */
using UnityEngine;

public delegate void StatusBarChangedHandler(StatusBarData statusBarData);

public class StatusBarData : BaseComponent
{
    public event StatusBarChangedHandler OnVisibilityChanged;

    #region Inspector fields
    [SerializeField]
    protected tk2dSprite statusContainer;
    [SerializeField]
    protected UnitStatsData targetUnit;
    [SerializeField]
    protected bool isVisible;
    #endregion

    #region Cached components
    private Renderer containerRenderer;
    #endregion

    #region Properties

    public UnitStatsData TargetUnit
    {
        get { return targetUnit; }
    }

    public tk2dSprite StatusContainer
    {
        get { return statusContainer; }
    }

    public bool IsVisible
    {
        get { return isVisible; }
        set 
        {
            if (isVisible != value)
            {
                isVisible = value;
                SetVisible(IsVisible);
                if (OnVisibilityChanged != null) 
                {
                    OnVisibilityChanged(this);
                }
            }            
        }
    }
    #endregion

    public void Init(Transform parent, UnitStatsData target)
    {
        targetUnit = target;
        // The previous world position is reused as the offset from the new parent, without
        // conversion.
        Vector3 oldPosition = LocalTransform.position; 
        LocalTransform.parent = parent;
        LocalTransform.localPosition = oldPosition;        
    }
     
    public float GetHealthRatio()
    {
        float healthRatio = 0;
        // A missing target or a zero maximum yields 0 instead of dividing by zero; the mana ratio
        // below uses the same guard.
        if (targetUnit != null && targetUnit.MaxHealth != 0) {
            healthRatio = targetUnit.Health / targetUnit.MaxHealth;
        }
        return healthRatio;
    }

    public float GetManaRatio()
    {
        float manaRatio = 0;
        if (targetUnit != null && targetUnit.MaxMana != 0) {
            manaRatio = targetUnit.Mana / targetUnit.MaxMana;
        }
        return manaRatio;
    }

    private void SetVisible(bool visibility)
    {
        if (containerRenderer.enabled != visibility)
        {
            containerRenderer.enabled = visibility;
        }        
    }

    #region MonoBehavior
    protected void Awake()
    {
        isVisible = true;
        containerRenderer = statusContainer.renderer;
    }

    protected void Start()
    {
        //Quick hack, to make sure IsVisible property will call SetVisible on next assignment
        isVisible = !isVisible;
        // Awake left the flag true and the previous line flipped it to false, so this assigns
        // true. The setter sees a change, enables the renderer and raises the event once.
        IsVisible = !isVisible;        
    }

    #endregion

    #region Reset
    protected void Reset()
    {
        statusContainer = null;
        targetUnit = null;
    }
    #endregion
}
