using System.Collections.Generic;

/// <summary>
/// One step of a Sequence (see Actions for the steps on offer). Then hangs actions off this one:
/// when it finishes they all start together, in the same frame, with the time left over. Then
/// returns this action, so a.Then(b).Then(c) starts b and c together after a, a.Then(b.Then(c))
/// runs a, b and c one after the other, and AddAction(a.Then(…)) still starts with a.
/// </summary>
public abstract class SequenceAction
{
    private readonly List<SequenceAction> followers = new List<SequenceAction>();
    private bool started;

    public SequenceAction Then(params SequenceAction[] next)
    {
        foreach (SequenceAction action in next)
        {
            if (action != null)
            {
                followers.Add(action);
            }
        }
        return this;
    }

    // The actions that start when this one finishes.
    internal List<SequenceAction> Followers { get { return followers; } }

    /// <summary>
    /// Runs this action for deltaTime seconds (starting it on the first call). Returns true when it
    /// has finished, with the unused part of deltaTime in leftover. A finished action starts afresh
    /// if it is run again.
    /// </summary>
    internal bool Advance(float deltaTime, out float leftover)
    {
        if (!started)
        {
            started = true;
            OnStart();
        }
        bool finished = Step(deltaTime, out leftover);
        if (finished)
        {
            started = false;
        }
        return finished;
    }

    // Called once when the action starts, before its first Step. Actions without state to set up
    // need nothing here.
    protected virtual void OnStart()
    {
    }

    protected abstract bool Step(float deltaTime, out float leftover);
}
