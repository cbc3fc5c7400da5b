using System;

/// <summary>
/// Runs a callback once, on its first update, and finishes in the same frame.
/// </summary>
public class ActionUpdateOnce : SequenceAction
{
    private readonly Action callback;

    public ActionUpdateOnce(Action callback)
    {
        this.callback = callback;
    }

    protected override bool Step(float deltaTime, out float leftover)
    {
        leftover = deltaTime;
        if (callback != null)
        {
            callback();
        }
        return true;
    }
}
