using System;

/// <summary>
/// A tween: over its duration it calls apply with the fraction gone (0..1, ending exactly on 1).
/// begin runs when the action starts, e.g. to read the value a tween starts from.
/// </summary>
public class ActionTimed : ActionDelay
{
    private readonly Action begin;
    private readonly Action<float> apply;

    public ActionTimed(float duration, Action begin, Action<float> apply) : base(duration)
    {
        this.begin = begin;
        this.apply = apply;
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (begin != null)
        {
            begin();
        }
    }

    protected override void OnProgress(float fraction)
    {
        if (apply != null)
        {
            apply(fraction);
        }
    }
}
