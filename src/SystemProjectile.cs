/*
 * Drives a single projectile through a per-physics-step state machine read from
 * ProjectileData.State: Moving advances it and checks for hits, walls and range; Exploding grows
 * and fades it; Destroyed removes it. Trigger callbacks feed CheckCollision, which sends attacks
 * to units and records each hit unit with its time in attackedUnits. The moving and collision code
 * both read that dictionary, so the hits it records decide when a moving projectile stops or
 * explodes. Start must run before the first physics step because it records the spawn position and
 * the unscaled sprite and collider sizes that range checks and SetScale rely on.
 */
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;
using System.Linq;

/// <summary>
/// Main gameplay system for a projectile.
/// </summary>
[RequireComponent (typeof(ProjectileData))]
[RequireComponent (typeof(SphereCollider))]
public class SystemProjectile : BaseSystem
{
    // Components references.
    protected ProjectileData projectileData;
    protected tk2dSprite projectileSprite;
    protected tk2dSprite secondarySprite; //< Optional.
    protected SmoothMoves.Sprite gearProjetileSprite; //< Optional.
    protected LevelTileData levelTiles;
    protected SphereCollider sphereCollider;

    // List of units that have been hit by the projectile.
    private Dictionary<AttackableData, float> attackedUnits;

    // Start position on this frame. Used to track travel range.
    private Vector2 initialPosition;

    // Avoid hitting the units after destroying the projectile.
    private bool isDestroyed;

    private Vector3 initialSpriteScale;
    private Vector3 initialSecondarySpriteScale;
    private float initialColliderRadius;

    protected override void Awake ()
    {
        base.Awake ();

        projectileData = GetComponent<ProjectileData>();

        projectileSprite = GetComponent<tk2dSprite>();
        // GetComponentsInChildren also returns the component on this object itself, so the root
        // sprite is skipped and the first other sprite found becomes the secondary one.
        foreach (tk2dSprite sprite in GetComponentsInChildren<tk2dSprite>())
        {
            if (sprite != projectileSprite)
            {
                secondarySprite = sprite;
                break;
            }
        }

        sphereCollider = GetComponent<SphereCollider>();
        levelTiles = GameScene.Instance.FindLevelTileData();

        gearProjetileSprite = GetComponent<SmoothMoves.Sprite> ();

        attackedUnits = new Dictionary<AttackableData, float>();

        isDestroyed = false;
    }

    public void SetAtlas(TextureAtlas atlas, string name)
    {   
        // Looks the component up again instead of using the one cached in Awake; when no
        // SmoothMoves sprite is attached, the atlas is ignored.
        gearProjetileSprite = GetComponent<SmoothMoves.Sprite> ();

        if(gearProjetileSprite != null)
        {
            gearProjetileSprite.textureGUID = atlas.GetTextureGUIDFromName ( name );
            gearProjetileSprite.SetAtlas(atlas);
        }
    }
    
    protected override void Start ()
    {
        base.Start ();

        if (projectileData.AttackDescription == null)
        {
            Debug.LogWarning("Missing attack description, destroying projectile");
            Destroy(gameObject);
            return;
        }

        // The shadow's world position is saved before the rotation and restored after it, so
        // rotating the projectile does not change where the shadow sits.
        Vector3 shadowPosition = new Vector3();
        if(projectileData.shadowObject != null)
            shadowPosition = projectileData.shadowObject.transform.position;

        // Direction and orientation.
        LocalTransform.rotation = Quaternion.FromToRotation(
            projectileData.InitialProjectileDirection,
            projectileData.AttackDescription.Direction);
        // The only place the range origin is set, so HasTravelledEntireRange measures
        // straight-line distance from the spawn point.
        initialPosition = LocalTransform.position;

        if(projectileData.shadowObject != null)
            projectileData.shadowObject.transform.position = shadowPosition;

        // Calculate scale.
        if (projectileSprite != null) {
            // The unscaled sizes are captured once so SetScale always multiplies the originals; a
            // collider radius of 0.5 with Scale 2 becomes 1, never compounding on repeated calls.
            initialSpriteScale = projectileSprite.scale;
        }
        if (secondarySprite != null) {
            initialSecondarySpriteScale = secondarySprite.scale;
        }
        initialColliderRadius = sphereCollider.radius;
        SetScale(projectileData.Scale);    
    }

    protected void SetScale(float scale)
    {
        if (projectileSprite != null) {
            projectileSprite.scale = initialSpriteScale * scale;
        }
        if (secondarySprite != null) {
            secondarySprite.scale = initialSecondarySpriteScale * scale;
        }
        sphereCollider.radius = initialColliderRadius * scale;
    }

    protected bool HasCollidedWithWall ()
    {
        if (levelTiles != null && !levelTiles.DoesPositionAllowProjectile(LocalTransform.position))
            return true;

        return false;
    }

    protected bool HasHitEnoughTargets ()
    {
        // True only for single-target projectiles that have already attacked at least one unit;
        // projectiles allowing multiple targets never stop for this reason.
        if (projectileData.AllowMultipleTargets || attackedUnits.Count < 1)
            return false;

        return true;
    }

    protected bool HasHitSomething()
    {
        return (attackedUnits.Count >= 1);        
    }

    protected bool HasTravelledEntireRange(out float distanceTravelled)
    {
        distanceTravelled = (initialPosition - (Vector2)LocalTransform.position).magnitude;
        return distanceTravelled >= projectileData.MovementRange;
    }

    protected void KeepTargetSelectorActive ()
    {
        // Allies projectiles keep the visibility of the target selectors.
        if (!isDestroyed && projectileData.AttackDescription.AttackerFaction == AttackFaction.Spikeys
            && projectileData.AttackDescription.InitialTarget != null)
        {
            InteractableData interactableData = projectileData.AttackDescription.InitialTarget.GetComponent<InteractableData>();
            if (interactableData != null)
            {
                // Refreshed for one physics step at a time, so the ally's target selector stays
                // visible only while the projectile keeps moving.
                interactableData.SelectorData.ShowFor (Time.fixedDeltaTime);
            }
        }
    }

    protected void FadeOutEndingProjectile(float distanceTravelled)
    {
        if (projectileData.MovementRange != 0.0f)
        {
            // Fades out over the last tenth of the range: with a range of 10 and 9.5 travelled,
            // the ratio is 0.95 and alpha 1 - 0.05 / 0.1 = 0.5. The distance is the one measured
            // before this step's movement.
            float distanceRatio = distanceTravelled / projectileData.MovementRange;
            if (distanceRatio > 0.9f)
            {
                if (projectileSprite != null) {
                    Color projectileColor = projectileSprite.color;
                    projectileColor.a = 1.0f - (distanceRatio - 0.9f) / 0.1f;
                    projectileSprite.color = projectileColor;
                }
                if (secondarySprite != null) {
                    Color secondaryColor = secondarySprite.color;
                    secondaryColor.a = 1.0f - (distanceRatio - 0.9f) / 0.1f;
                    secondarySprite.color = secondaryColor;
                }
            }
        }       
    }

    protected void UpdateMoving()
    {
        // Check if it hit something.
        float distanceTravelled = 0f;
        // Both checks use the position reached at the end of the previous step, before this step's
        // movement is applied.
        bool hasCollidedWithWall = HasCollidedWithWall();
        bool hasTravelledEntireRange = HasTravelledEntireRange(out distanceTravelled);

        // Explosion.
        if (projectileData.ExplodesOnHit)
        {
            // Any recorded hit, a wall or reaching the range switches to Exploding with a start
            // time; the projectile stops moving because the exploding update never moves it.
            if (HasHitSomething() || hasCollidedWithWall || hasTravelledEntireRange)
            {
                if(!string.IsNullOrEmpty(projectileData.onHitEvent))
                    AkSoundEngine.PostEvent(projectileData.onHitEvent,gameObject);

                projectileData.State = ProjectileState.Exploding;
                projectileData.ExplosionStartTime = Time.time;
                return;
            }
        }
        // Effect continues after collision
        else
        {
            if (HasHitEnoughTargets() || hasCollidedWithWall || hasTravelledEntireRange)
            {
                if(!string.IsNullOrEmpty(projectileData.onHitEvent))
                {
                    // The hit sound is posted for target or wall stops only, not when the
                    // projectile simply runs out of range.
                    if(HasHitEnoughTargets() || hasCollidedWithWall )
                        AkSoundEngine.PostEvent(projectileData.onHitEvent,gameObject);
                }

                // Trigger hit event.
                projectileData.State = ProjectileState.Destroyed;
                // Destroyed here directly as well as flagged, so the object goes away without
                // waiting for the Destroyed case in a later step.
                Destroy(gameObject);
                return;
            }
        }

        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed time step, so each step
        // moves Speed times that step along the attack direction.
        Vector2 movement = projectileData.AttackDescription.Direction *
            projectileData.Speed * Time.deltaTime;
        LocalTransform.position += (Vector3) movement;

        KeepTargetSelectorActive ();
        FadeOutEndingProjectile(distanceTravelled);
    }

    protected void UpdateDestroyed()
    {
        Destroy(gameObject);
    }

    protected void UpdateExploding()
    {
        float explosionRatio = 1f;

        // We can use camera time because both the time in the game's scene the camera share the same update rate.
        if (projectileData.ExplosionDuration != 0f) {
            // Progress through the explosion: with a duration of 2 and 0.5 seconds elapsed, the
            // ratio is 0.25 and the alpha set below is 0.75 * 0.8 = 0.6. With a duration of 0 the
            // ratio stays 1 and the projectile is destroyed on its first exploding step.
            explosionRatio = (Time.time - projectileData.ExplosionStartTime) / projectileData.ExplosionDuration;
            explosionRatio = Mathf.Clamp01(explosionRatio);
        }

        if (explosionRatio >= 1f) {
            projectileData.State = ProjectileState.Destroyed;
            Destroy(gameObject);
            return;
        }

        float growthRatio = (Time.time - projectileData.ExplosionStartTime) / projectileData.ExplosionGrowthDuration;
        growthRatio = Mathf.Clamp01(growthRatio);

        // Grows from Scale to ExplosionScale times Scale: with ExplosionScale 3, growth ratio 0.5
        // and Scale 1, the factor is (2 * 0.5 + 1) = 2. The collider grows with the sprites, so
        // the explosion reaches more units.
        SetScale(((projectileData.ExplosionScale - 1.0f) * growthRatio + 1.0f) * projectileData.Scale);

        // Make sure the last intended position gets used after the collision.
        LocalTransform.position = LocalTransform.position;

        if (projectileSprite != null) {
            Color projectileColor = projectileSprite.color;
            projectileColor.a = (1.0f - explosionRatio) * 0.8f;
            projectileSprite.color = projectileColor;
        }
        if (secondarySprite != null) {
            Color secondaryColor = secondarySprite.color;
            secondaryColor.a = (1.0f - explosionRatio) * 0.8f;
            secondarySprite.color = secondaryColor;
        }
    }

    protected void FixedUpdate()
    {
        // States without a case here are left untouched each step.
        switch (projectileData.State)
        {
            case ProjectileState.Moving:
                UpdateMoving ();
                break;
            case ProjectileState.Destroyed:
                UpdateDestroyed ();
                break;
            case ProjectileState.Exploding:
                UpdateExploding ();
                break;
        }
    }

    /// <summary>
    /// Runs for every trigger contact; it applies the attack and records the hit that UpdateMoving
    /// later reads to stop or explode the projectile.
    /// </summary>
    protected void CheckCollision ( Collider other )
    {
        // Is the other object attackable? A single-target projectile stops after its first unit,
        // but an explosion still hits every unit in its area.
        if (attackedUnits.Count >= 1 && !projectileData.AllowMultipleTargets &&
            projectileData.State != ProjectileState.Exploding)
        {
            return;
        }

        AttackableData attackableData = null;
        // A collider on a child of a rigidbody carries no data itself, so AttackableData is looked
        // up on the rigidbody's object instead.
        if (other.attachedRigidbody == null)
        {
            attackableData = other.GetComponent<AttackableData>();
        }
        else
        {
            attackableData = other.attachedRigidbody.GetComponent<AttackableData>();
        }
        // Skips disabled targets, the projectile's own object and factions the attacker faction
        // may not attack.
        if (attackableData != null && attackableData.enabled && attackableData.LocalGameObject != LocalGameObject
            && projectileData.AttackDescription.AttackerFaction.CanAttack(attackableData.Faction))
        {
            // Only attack this unit if it was not already attacked.
            // Either this is the first time it's hit, or this has more than one hit and can be hit multiple times.
            float lastAttackTime = 0f;
            // A unit is always attacked on its first contact; later contacts attack it again only
            // for exploding projectiles, once ExplosionAttackInterval has passed since its last
            // recorded hit.
            if (!attackedUnits.TryGetValue (attackableData, out lastAttackTime) ||
                (projectileData.ExplodesOnHit && (Time.time - lastAttackTime) > projectileData.ExplosionAttackInterval))
            {
                if (attackedUnits.ContainsKey (attackableData))
                {
                    lastAttackTime = 1f;
                }

                // The damage changes below are applied to the value returned by Clone, not to
                // projectileData.AttackDescription itself.
                AttackDescription attackDescription = projectileData.AttackDescription.Clone();
                if (projectileData.ExplodesOnHit)
                {
                    // Only apply the area effect when exploding.
                    if (projectileData.State == ProjectileState.Exploding ||
                        projectileData.State == ProjectileState.Destroyed)
                    {

                        // Contacts while Exploding or Destroyed count as area damage and are
                        // scaled by the over-time ratio.
                        attackDescription.DamageRatio *= projectileData.ExplosionOverTimeDamageRatio;

                        // Area effect "can't" be critical.
                        attackDescription.IsCritical = false;
                    }
                    // When the first collision happens.
                    else
                    {
                        // A contact while still Moving is the direct hit and uses the first-hit
                        // ratio instead.
                        attackDescription.DamageRatio *= projectileData.ExplosionFirstHitDamageRatio;

                        // First hit is the non-area attack and is also subject to being a critical attack.
                    }
                }

                // Attack the object.
                attackableData.AddAttack (attackDescription);
                // The recorded time feeds the repeat-hit interval check above, and the entry count
                // feeds the single-target check and HasHitSomething.
                attackedUnits[attackableData] = Time.time;            
            }
        }
    }

    protected void OnTriggerEnter ( Collider other )
    {
        CheckCollision (other);
    }

    /// <summary>
    /// Staying contacts also reach CheckCollision, so an explosion keeps damaging units that remain
    /// inside it, at most once per attack interval each.
    /// </summary>
    protected void OnTriggerStay ( Collider other )
    {
        CheckCollision (other);
    }
}
