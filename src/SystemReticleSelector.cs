/*
 * Shows a pulsing selection reticle while SelectorData.ExpirationTime lies in the future. Update
 * turns the renderer on or off as that time passes; hiding cancels queued animations, and showing
 * resets the scale and starts the pulse. The pulse is a chain of sequence actions that requeues
 * itself, so it keeps running until cancelled.
 */
using UnityEngine;

/// <summary>
/// Handles the animation for the selection square.
/// Updates and executes actions sequences for the selections.
/// </summary>
[RequireComponent (typeof(tk2dSprite))]
[RequireComponent (typeof(SelectorData))]
public class SystemReticleSelector : BaseSystem
{
    // Component references.
    private tk2dSprite sprite;
    private SelectorData selectorData;

    /// <summary>
    /// An action sequence used for the animations.
    /// </summary>
    private Sequence sequence;
    
    protected override void Awake ()
    {
        base.Awake ();

        // Driven by game time and advanced only from Update below.
        sequence = new Sequence(SequenceTimeSource.GameTime);

        sprite = GetComponent<tk2dSprite>();
        selectorData = GetComponent<SelectorData>();
    }

    protected override void Start ()
    {
        base.Start ();

        OnSelectorVisibilityChanged (selectorData);
    }

    #region Events.

    protected override void RegisterDataEvents ()
    {
        selectorData.OnVisibilityChanged += OnSelectorVisibilityChanged;
    }

    protected override void UnregisterDataEvents ()
    {
        selectorData.OnVisibilityChanged -= OnSelectorVisibilityChanged;
    }

    #endregion
    protected void Update ()
    {
        // Expiration is checked every frame, so a selector refreshed with a later expiration stays
        // visible without any event.
        if (selectorData.ExpirationTime < Time.time)
        {
            if (renderer.enabled)
            {
                renderer.enabled = false;
                sequence.CancelActions();
            }
        }
        else if (!renderer.enabled)
        {
            renderer.enabled = true;
            sequence.CancelActions();
            // The scale is reset before the pulse restarts because cancelling can stop it midway,
            // at any size between 1 and 1.25.
            sprite.scale = Vector3.one;
            OnLoopComplete();
        }
        sequence.Update();
    }

    protected void OnLoopComplete()
    {
        // Scales up from 1 to 1.25 over 0.4 s, back down over 0.4 s, then calls itself again,
        // giving an endless 0.8 s pulse until CancelActions runs.
        sequence.AddAction(Actions.ScaleSpriteTimed(sprite, new Vector2(1,1), new Vector2(1.25f, 1.25f), 0.4f)
                    .Then(
                        Actions.ScaleSpriteTimed(sprite, new Vector2(1.25f,1.25f), new Vector2(1,1), 0.4f)
                    .Then(
                        Actions.UpdateOnce ( OnLoopComplete )
                    )));
    }

    // Data changes.
    protected void OnSelectorVisibilityChanged ( SelectorData data )
    {
    }
}
