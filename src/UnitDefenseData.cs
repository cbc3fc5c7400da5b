/*
 * Creates a unit's visual attachments from serialized prefabs: hit, heal, invulnerability and two
 * teleport particle effects, plus a status bar. Init instantiates each one whose prefab is set,
 * parents the effects under the given transform at a fixed local offset, and exposes them through
 * read-only properties. Calling Init again destroys the previous instances before creating new
 * ones.
 */
using UnityEngine;

public class UnitDefenseData : BaseComponent
{
    [SerializeField] protected ParticleSystem hitEffectPrefab;
    [SerializeField] protected ParticleSystem healEffectPrefab;
    [SerializeField] protected ParticleSystem invulnerableEffectPrefab;
    [SerializeField] protected ParticleSystem teleportEffectUpPrefab;
    [SerializeField] protected ParticleSystem teleportEffectDownPrefab;
    [SerializeField] protected StatusBarData statusBarPrefab;
    [SerializeField] protected Transform statusBarParentTransform;
    /// <summary>
    /// Only read back through CantDieInTutorial; nothing in this class acts on it.
    /// </summary>
    [SerializeField] protected bool cantDieInTutorial;

    /// <summary>
    /// Live instances owned by this component; each is replaced, or left null, on every Init.
    /// </summary>
    private ParticleSystem hitEffect;
    private ParticleSystem healEffect;
    private ParticleSystem invulnerableEffect;
    private ParticleSystem teleportEffectUp;
    private ParticleSystem teleportEffectDown;
    private StatusBarData statusBar;

    // properties
    public ParticleSystem HitEffect { get { return hitEffect; } }
    public StatusBarData StatusBar { get { return statusBar; } }

    public ParticleSystem HealEffect { get { return healEffect; } }
    public ParticleSystem InvulnerableEffect { get { return invulnerableEffect; } }
    public ParticleSystem TeleportEffectUp { get { return teleportEffectUp; } }
    public ParticleSystem TeleportEffectDown { get { return teleportEffectDown; } }

    public bool CantDieInTutorial { get { return cantDieInTutorial; } }

    // functions
    public void Init(Transform parent, UnitStatsData unitStats)
    {
        // Each field is cleared before its prefab check, so a missing prefab leaves the property
        // null rather than holding an instance from an earlier Init. That instance is destroyed.
        if (hitEffect != null) Object.Destroy(hitEffect.gameObject);
        hitEffect = null;

        if (hitEffectPrefab != null)
        {
            // Instantiate returns a plain Object, so the cast recovers the ParticleSystem type.
            hitEffect = Object.Instantiate(hitEffectPrefab) as ParticleSystem;
            Transform effectTransform = hitEffect.transform;
            // Parented under the given transform and placed at local (0, 30), so the effect
            // follows the unit.
            effectTransform.parent = parent;
            effectTransform.SetLocalPosition2D(new Vector2(0f, 30f));
        }

        if (healEffect != null) Object.Destroy(healEffect.gameObject);
        healEffect = null;

        if (healEffectPrefab != null)
        {
            healEffect = Object.Instantiate(healEffectPrefab) as ParticleSystem;
            Transform effectTransform = healEffect.transform;
            effectTransform.parent = parent;
            effectTransform.SetLocalPosition2D(new Vector2(0f, 30f));
        }

        if (invulnerableEffect != null) Object.Destroy(invulnerableEffect.gameObject);
        invulnerableEffect = null;

        if (invulnerableEffectPrefab != null)
        {
            invulnerableEffect = Object.Instantiate(invulnerableEffectPrefab) as ParticleSystem;
            Transform effectTransform = invulnerableEffect.transform;
            effectTransform.parent = parent;
            effectTransform.SetLocalPosition2D(new Vector2(0f, 30f));
        }

        if (teleportEffectUp != null) Object.Destroy(teleportEffectUp.gameObject);
        teleportEffectUp = null;

        if (teleportEffectUpPrefab != null)
        {
            teleportEffectUp = Object.Instantiate(teleportEffectUpPrefab) as ParticleSystem;
            Transform effectTransform = teleportEffectUp.transform;
            effectTransform.parent = parent;
            effectTransform.SetLocalPosition2D(new Vector2(0f, 30f));
        }

        if (teleportEffectDown != null) Object.Destroy(teleportEffectDown.gameObject);
        teleportEffectDown = null;

        if (teleportEffectDownPrefab != null)
        {
            teleportEffectDown = Object.Instantiate(teleportEffectDownPrefab) as ParticleSystem;
            Transform effectTransform = teleportEffectDown.transform;
            effectTransform.parent = parent;
            // The downward teleport effect sits higher than the others, at local (0, 120).
            effectTransform.SetLocalPosition2D(new Vector2(0f, 120f));
        }

        if (statusBar != null) Object.Destroy(statusBar.gameObject);
        statusBar = null;

        // Both the prefab and a parent transform are needed; with no parent set, no status bar is
        // made even if the prefab exists.
        if (statusBarPrefab != null && statusBarParentTransform != null)
        {
            statusBar = Object.Instantiate(statusBarPrefab) as StatusBarData;
            // The bar is not parented here; its own Init receives the parent transform and the
            // unit stats.
            statusBar.Init(statusBarParentTransform, unitStats);
        }
    }
}
