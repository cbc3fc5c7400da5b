// Stand-in for 2D Toolkit's tk2dUITouch: the touch that presses a tk2dUIItem (screen position in pixels).
using UnityEngine;

public struct tk2dUITouch
{
    public Vector2 position;

    public tk2dUITouch(Vector2 position)
    {
        this.position = position;
    }
}
