// Stand-in for 2D Toolkit's tk2dUIItem: a touchable UI element; no raycasting, it is pressed through SimulateDown/SimulateRelease/SimulateClick.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action OnRelease;
    public event Action<tk2dUIItem> OnReleaseUIItem;
    public event Action OnClick;
    public event Action<tk2dUIItem> OnClickUIItem;

    protected bool isPressed;
    protected tk2dUITouch touch;

    /// <summary>The touch that pressed this item (its position follows SimulateMove).</summary>
    public tk2dUITouch Touch { get { return touch; } }

    /// <summary>
    /// Whether a touch would reach this item: the component is enabled, its GameObject is active, its collider
    /// (if it has one) is enabled, and its layer is in tk2dUIManager.raycastLayerMask (if there is a manager).
    /// </summary>
    public bool IsTouchable
    {
        get
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            Collider c = GetComponent<Collider>();
            if (c != null && !c.enabled)
            {
                return false;
            }
            tk2dUIManager manager = tk2dUIManager.Instance;
            return manager == null || manager.IsLayerTouchable(gameObject.layer);
        }
    }

    /// <summary>Presses and releases over the item as a tap: OnDown, OnRelease, then OnClick. False if not touchable.</summary>
    public bool SimulateClick(Vector2 screenPosition = default(Vector2))
    {
        if (!SimulateDown(screenPosition))
        {
            return false;
        }
        SimulateRelease(true);
        return true;
    }

    /// <summary>A touch comes down on the item: it becomes the manager's PressedUIItem and raises OnDownUIItem. False if not touchable or already pressed.</summary>
    public bool SimulateDown(Vector2 screenPosition = default(Vector2))
    {
        if (isPressed || !IsTouchable)
        {
            return false;
        }
        isPressed = true;
        touch = new tk2dUITouch(screenPosition);
        tk2dUIManager manager = tk2dUIManager.Instance;
        if (manager != null)
        {
            manager.PressedUIItem = this;
        }
        if (OnDownUIItem != null) { OnDownUIItem(this); }
        return true;
    }

    /// <summary>The pressing touch moves to a new screen position.</summary>
    public void SimulateMove(Vector2 screenPosition)
    {
        if (isPressed)
        {
            touch.position = screenPosition;
        }
    }

    /// <summary>The pressing touch lifts: OnRelease, then OnClick when it lifts over the item.</summary>
    public void SimulateRelease(bool overItem = true)
    {
        if (!isPressed)
        {
            return;
        }
        isPressed = false;
        tk2dUIManager manager = tk2dUIManager.Instance;
        if (manager != null && manager.PressedUIItem == this)
        {
            manager.PressedUIItem = null;
        }
        if (OnRelease != null) { OnRelease(); }
        if (OnReleaseUIItem != null) { OnReleaseUIItem(this); }
        if (overItem && IsTouchable)
        {
            if (OnClick != null) { OnClick(); }
            if (OnClickUIItem != null) { OnClickUIItem(this); }
        }
    }

    protected void OnDisable()
    {
        // A hidden or disabled item loses its touch without a click.
        SimulateRelease(false);
    }
}
