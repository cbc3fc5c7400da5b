using UnityEngine;

/// <summary>
/// A short scale "pop" of the sprite on the same GameObject (the team setup's equipment slot
/// icons): StartTween grows the sprite to popScale times its resting scale and back within
/// duration. Runs in real time and restarts cleanly when called during a pop.
/// </summary>
[RequireComponent(typeof(tk2dSprite))]
public class SpriteScaleTween : MonoBehaviour
{
    public float popScale = 1.3f;
    public float duration = 0.3f;

    private tk2dSprite sprite;
    private Vector3 restScale;
    private Sequence sequence;

    protected void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
        restScale = sprite.scale;
        sequence = new Sequence(SequenceTimeSource.RealTime);
    }

    public void StartTween()
    {
        sequence.CancelActions();
        sprite.scale = restScale;
        Vector2 rest = new Vector2(restScale.x, restScale.y);
        sequence.AddAction(Actions.ScaleSpriteTimed(sprite, rest, rest * popScale, duration * 0.5f)
            .Then(Actions.ScaleSpriteTimed(sprite, rest * popScale, rest, duration * 0.5f)));
    }

    protected void Update()
    {
        sequence.Update();
    }
}
