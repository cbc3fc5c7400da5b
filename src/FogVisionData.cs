using UnityEngine;

/// <summary>
/// A light in the fog of war: GlobalFog lights the tiles within Range world units of it while it is
/// enabled and active. It registers with the level's GlobalFog (under the scene root) on Start and
/// stays registered until destroyed; GlobalFog itself skips it while disabled.
/// </summary>
public class FogVisionData : BaseComponent
{
    [SerializeField]
    protected float range = 96f;

    protected GlobalFog fog;

    public float Range
    {
        get { return range; }
        set { range = value; }
    }

    protected void Start()
    {
        fog = LocalScene != null ? LocalScene.GetComponentInChildren<GlobalFog>() : null;
        if (fog != null)
        {
            fog.AddLightSource(this);
        }
    }

    protected void OnDestroy()
    {
        if (fog != null)
        {
            fog.RemoveLightSource(this);
        }
    }
}
