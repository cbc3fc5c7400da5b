/*
 * Holds the id, phase and screen position of one touch, built from separate values or copied from
 * a UnityEngine.Touch. Read-only properties expose the fields, which same-assembly code can still
 * write.
 */
using UnityEngine;

public class TouchData
{
    internal int touchId;
    internal TouchPhase phase;
    internal Vector2 position;

    public TouchData(int touchId, TouchPhase phase, Vector2 position)
    {
        this.touchId = touchId;
        this.phase = phase;
        this.position = position;
    }

    public TouchData(Touch t)
    {
        touchId = t.fingerId;
        phase = t.phase;
        position = t.position;
    }

    public int TouchId { get { return touchId; } }
    public TouchPhase Phase { get { return phase; } }
    public Vector2 Position { get { return position; } }
}
