// Stand-in for 2D Toolkit's tk2dUIScrollableArea (vertical): Value 0..1 moves contentContainer up by Value x (ContentLength - VisibleAreaLength); drags are simulated.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    /// <summary>The object moved by scrolling.</summary>
    public GameObject contentContainer;

    [SerializeField] protected float contentLength = 1f;
    [SerializeField] protected float visibleAreaLength = 1f;
    protected float percent;
    protected bool isDragging;

    /// <summary>Raised whenever Value changes.</summary>
    public event Action<tk2dUIScrollableArea> OnScroll;
    /// <summary>Raised when a drag of the area starts (not in stock tk2d; the game's copy had it).</summary>
    public event Action<tk2dUIScrollableArea> OnScrollStart;
    /// <summary>Raised when the drag ends.</summary>
    public event Action<tk2dUIScrollableArea> OnRelease;

    public float ContentLength
    {
        get { return contentLength; }
        set { contentLength = value; ApplyContentPosition(); }
    }

    public float VisibleAreaLength
    {
        get { return visibleAreaLength; }
        set { visibleAreaLength = value; ApplyContentPosition(); }
    }

    /// <summary>Scroll position from 0 (top) to 1 (end), clamped.</summary>
    public float Value
    {
        get { return percent; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != percent)
            {
                percent = v;
                ApplyContentPosition();
                if (OnScroll != null) { OnScroll(this); }
            }
            else
            {
                ApplyContentPosition();
            }
        }
    }

    /// <summary>A touch starts dragging the area (ignored while the component is disabled).</summary>
    public void SimulateDragStart()
    {
        if (!enabled || isDragging)
        {
            return;
        }
        isDragging = true;
        if (OnScrollStart != null) { OnScrollStart(this); }
    }

    /// <summary>The drag moves the content up by delta world units.</summary>
    public void SimulateDrag(float delta)
    {
        float range = contentLength - visibleAreaLength;
        if (isDragging && range > 0f)
        {
            Value = percent + delta / range;
        }
    }

    public void SimulateDragEnd()
    {
        if (!isDragging)
        {
            return;
        }
        isDragging = false;
        if (OnRelease != null) { OnRelease(this); }
    }

    protected void ApplyContentPosition()
    {
        if (contentContainer == null)
        {
            return;
        }
        Transform t = contentContainer.transform;
        Vector3 p = t.localPosition;
        p.y = percent * Mathf.Max(0f, contentLength - visibleAreaLength);
        t.localPosition = p;
    }
}
