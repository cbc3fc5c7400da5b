using System;
using UnityEngine;

/// <summary>
/// Factory of the SequenceActions the game chains with Then and runs in a Sequence. Timed actions
/// tween linearly from their start to their end value over the duration; instant ones act once.
/// A tween on an object destroyed meanwhile (or a null one) does nothing.
/// </summary>
public static class Actions
{
    public static SequenceAction Delay(float seconds)
    {
        return new ActionDelay(seconds);
    }

    public static SequenceAction UpdateOnce(Action callback)
    {
        return new ActionUpdateOnce(callback);
    }

    // Calls setter with the value going from `from` to `to`.
    public static SequenceAction Interpolate(float from, float to, float duration, Action<float> setter)
    {
        return new ActionTimed(duration, null, t => setter(Mathf.Lerp(from, to, t)));
    }

    // Moves the world x, y from where the transform is when the action starts to target; z stays.
    public static SequenceAction MoveToTimed(Transform transform, Vector2 target, float duration)
    {
        Vector2 start = Vector2.zero;
        return new ActionTimed(duration,
            () => { if (transform != null) start = transform.GetPosition2D(); },
            t => { if (transform != null) transform.SetPosition2D(Vector2.Lerp(start, target, t)); });
    }

    // Moves the local x, y from where the transform is when the action starts to target; z stays.
    public static SequenceAction MoveToLocalTimed(Transform transform, Vector2 target, float duration)
    {
        Vector2 start = Vector2.zero;
        return new ActionTimed(duration,
            () => { if (transform != null) start = transform.localPosition; },
            t => { if (transform != null) transform.SetLocalPosition2D(Vector2.Lerp(start, target, t)); });
    }

    // Scales the local x, y from `from` to `to`; z stays.
    public static SequenceAction ScaleTimed(Transform transform, Vector2 from, Vector2 to, float duration)
    {
        return new ActionTimed(duration, null, t => SetScale2D(transform, Vector2.Lerp(from, to, t)));
    }

    // Scales the local x, y from `from` up to `to` at half time and back to `from` at the end.
    public static SequenceAction BounceTransformTimed(Transform transform, Vector2 from, Vector2 to, float duration)
    {
        return new ActionTimed(duration, null, t => SetScale2D(transform, Vector2.Lerp(from, to, Mathf.Sin(t * Mathf.PI))));
    }

    // Tweens the sprite's own scale x, y; z stays.
    public static SequenceAction ScaleSpriteTimed(tk2dSprite sprite, Vector2 from, Vector2 to, float duration)
    {
        return new ActionTimed(duration, null, t =>
        {
            if (sprite != null)
            {
                Vector2 scale = Vector2.Lerp(from, to, t);
                sprite.scale = new Vector3(scale.x, scale.y, sprite.scale.z);
            }
        });
    }

    // Turns the local z angle (degrees) from `from` to `to`, e.g. 0 to 360 for a full turn.
    public static SequenceAction RotateLocalTimed(Transform transform, float from, float to, float duration)
    {
        return new ActionTimed(duration, null, t =>
        {
            if (transform != null)
            {
                Vector3 angles = transform.localEulerAngles;
                transform.localEulerAngles = new Vector3(angles.x, angles.y, Mathf.Lerp(from, to, t));
            }
        });
    }

    public static SequenceAction GameObjectSetActive(GameObject gameObject, bool active)
    {
        return new ActionUpdateOnce(() => { if (gameObject != null) gameObject.SetActive(active); });
    }

    // Sets the text when reached. A null mesh (nothing to show) is skipped.
    public static SequenceAction TextMeshSetText(tk2dTextMesh mesh, string text)
    {
        return new ActionUpdateOnce(() => { if (mesh != null) mesh.SetText(text); });
    }

    // Counts the shown number from `from` to `to`, printed with int.ToString(numberFormat).
    public static SequenceAction UpdateTextCounter(tk2dTextMesh mesh, int from, int to, float duration, string numberFormat)
    {
        return new ActionTimed(duration, null, t =>
        {
            if (mesh != null)
            {
                mesh.SetText(Mathf.RoundToInt(Mathf.Lerp(from, to, t)).ToString(numberFormat));
            }
        });
    }

    private static void SetScale2D(Transform transform, Vector2 scale)
    {
        if (transform != null)
        {
            transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
        }
    }
}
