using UnityEngine;

/// <summary>
/// An area of the level whose tiles pass no light while this is enabled (e.g. over a closed secret
/// passage). GlobalFog counts blockers per tile only once its tile grid exists, so the blocker
/// registers on its first fixed step while enabled and leaves on disable. The area is size wide,
/// centred on the transform, and kept as registered so the removal clears the same tiles.
/// </summary>
public class FogBlockerData : BaseComponent
{
    public Vector2 size = new Vector2(32f, 32f);

    protected GlobalFog fog;
    protected bool registered;
    protected Rect worldRect;

    public Rect WorldRect
    {
        get { return worldRect; }
    }

    protected void FixedUpdate()
    {
        if (registered)
        {
            return;
        }
        if (fog == null && LocalScene != null)
        {
            fog = LocalScene.GetComponentInChildren<GlobalFog>();
        }
        if (fog != null)
        {
            Vector2 center = LocalTransform.position;
            worldRect = new Rect(center - size * 0.5f, size);
            fog.AddDynamicBlock(this);
            registered = true;
        }
    }

    protected void OnDisable()
    {
        if (registered)
        {
            registered = false;
            if (fog != null)
            {
                fog.RemoveDynamicBlock(this);
            }
        }
    }
}
