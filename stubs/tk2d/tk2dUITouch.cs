// Stand-in for 2D Toolkit's tk2dUITouch: the touch that presses a tk2dUIItem (screen position in pixels).
using UnityEngine;

public struct tk2dUITouch
{
    public int fingerId;
    public Vector2 position;

    public tk2dUITouch(int fingerId, Vector2 position)
    {
        this.fingerId = fingerId;
        this.position = position;
    }
}
