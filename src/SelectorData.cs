/*
 * Tracks whether a selector marker is shown and until when, raising OnVisibilityChanged only when
 * visibility actually flips. ShowFor can only push the expiration later, and Hide clears it. The
 * expiration is only recorded here, not acted on.
 */
using UnityEngine;

public class SelectorData : MonoBehaviour
{
   
    public event SelectorDataChanged OnVisibilityChanged;

    #region Protected
    protected float expirationTime;
    protected bool isVisible;
    #endregion

    #region Properties
    public bool IsVisible
    {
        get { return isVisible; }
    }
    public float ExpirationTime
    {
        get { return expirationTime; }
    }

    protected void Awake()
    {
        expirationTime = 0f;
    }
    #endregion

    #region Methods
    public void SetSelectorPosition(Vector2 position)
    {
        transform.SetPosition2D(position);
    }

    public void ShowFor(float duration)
    {
        float showTime = Time.time + duration;
        // With 5 seconds left, ShowFor(2) keeps the current deadline, while ShowFor(8) moves it 3
        // seconds later.
        expirationTime = Mathf.Max(showTime, expirationTime);
        if (!isVisible) 
        {
            isVisible = true;
            if (OnVisibilityChanged != null) 
            {
                OnVisibilityChanged(this);
            }
        }
    }

    public void Hide() 
    {        
        expirationTime = 0f; 
        if (isVisible) 
        {
            isVisible = false;
            if (OnVisibilityChanged != null) 
            {
                OnVisibilityChanged(this);
            }
        }
    }
    #endregion

    #region Reset
    protected void Reset()
    {
        isVisible = false;
    }
    #endregion
}
