using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs chains of SequenceActions (built with Actions and Then). It does not run by itself: its
/// owner calls Update once a frame, which advances every chain by Time.deltaTime (GameTime) or
/// Time.unscaledDeltaTime (RealTime). Each AddAction starts an independent chain, in parallel with
/// the others; an action added during Update first runs on the next Update. CancelActions drops
/// every running and pending action, also from inside an action's callback.
/// </summary>
public class Sequence
{
    private readonly SequenceTimeSource timeSource;
    private readonly List<SequenceAction> running = new List<SequenceAction>();
    private int cancelCount;

    public Sequence(SequenceTimeSource source)
    {
        timeSource = source;
    }

    public void AddAction(SequenceAction action)
    {
        if (action != null)
        {
            running.Add(action);
        }
    }

    public void CancelActions()
    {
        running.Clear();
        ++cancelCount;
    }

    public void Update()
    {
        if (running.Count == 0)
        {
            return;
        }
        float deltaTime = timeSource == SequenceTimeSource.RealTime ? Time.unscaledDeltaTime : Time.deltaTime;

        int cancelMark = cancelCount;
        Queue<KeyValuePair<SequenceAction, float>> work = new Queue<KeyValuePair<SequenceAction, float>>();
        foreach (SequenceAction action in running)
        {
            work.Enqueue(new KeyValuePair<SequenceAction, float>(action, deltaTime));
        }
        running.Clear();

        List<SequenceAction> unfinished = new List<SequenceAction>();
        while (work.Count > 0)
        {
            KeyValuePair<SequenceAction, float> item = work.Dequeue();
            float leftover;
            bool finished = item.Key.Advance(item.Value, out leftover);
            if (cancelCount != cancelMark)
            {
                // A callback cancelled the sequence: the rest of this frame's work is dropped, and
                // only what it added since stays.
                return;
            }
            if (!finished)
            {
                unfinished.Add(item.Key);
                continue;
            }
            // The followers start now, with the time this action left over.
            foreach (SequenceAction follower in item.Key.Followers)
            {
                work.Enqueue(new KeyValuePair<SequenceAction, float>(follower, leftover));
            }
        }
        running.InsertRange(0, unfinished);
    }
}
