using UnityEngine;

/// <summary>
/// Waits the given number of seconds (0 finishes at once). The base of the timed actions.
/// </summary>
public class ActionDelay : SequenceAction
{
    private readonly float duration;
    private float elapsed;

    public ActionDelay(float seconds)
    {
        duration = Mathf.Max(0f, seconds);
    }

    protected override void OnStart()
    {
        elapsed = 0f;
    }

    protected override bool Step(float deltaTime, out float leftover)
    {
        elapsed += deltaTime;
        bool finished = elapsed >= duration;
        OnProgress(finished ? 1f : elapsed / duration);
        leftover = finished ? elapsed - duration : 0f;
        return finished;
    }

    /// <summary>
    /// Called on every step with the fraction of the duration gone, 0..1 (1 on the last step).
    /// A plain delay does nothing with it; ActionTimed applies its tween.
    /// </summary>
    protected virtual void OnProgress(float fraction)
    {
    }
}
