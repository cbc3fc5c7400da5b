using System;
using UnityEngine;

/// <summary>
/// Creates a new unit attack data instance.
/// This is responsible for making the unit attack, play sounds, move in range, and
/// spawn projectiles.
/// </summary>
[RequireComponent(typeof(UnitAttackData))]
[RequireComponent(typeof(MovementData))]
[RequireComponent(typeof(UnitStatsData))]
public class ServiceUnitAttack : BaseComponent
{
	#region Public Class Members

	/// <summary>
	/// Returns true when the unit is ready to attack (which means the attack delay has expired).
	/// </summary>
	public bool IsReadyToAttack
	{
		// Ready as soon as the interval has passed since the last attack. lastAttackTime starts at
		// 0, so a new unit may attack once Time.time reaches AttackInterval. After a full round,
		// Attack pushes lastAttackTime forward by RoundDelay.
		get
		{
			return this.lastAttackTime + this.AttackInterval <= Time.time;
		}
	}

    /// <summary>
    /// Gets whether the unit should lose aggro upon attack
    /// </summary>
    public bool LoseTargetOnChange
    {
        // AttackPerRounds of 0 means attacks are not limited per round. Only such units drop their
        // target when the interaction changes.
        get { return unitAttack.AttackPerRounds == 0; }
    }

	/// <summary>
	/// Returns true if the AttackTarget is close enough for us to attack.
	/// </summary>
	public bool IsCloseToTargetForAttack
	{
		get
		{
			AttackableData attackTarget = AttackTarget;
			// Without a target nothing is in range. Units that don't move in range count as always
			// close enough, so they attack from where they stand.
			if (attackTarget == null)
			{
				return false;
			}
			
			if (!unitAttack.MoveInRange)
			{
				return true;
			}
			
			// Get the distance from the attacking point to the attack target.
			Vector3 difference = unitAttack.AttackStartTransform.position - attackTarget.AttackTargetTransform.position;
			// Depth lives in z, so distances are measured in the 2D plane only.
			difference.z = 0;
			// For example, a target 100 away with reception radius 20 is in range for an
			// AttackRange of 80.
			float distance = difference.magnitude;
			
			// Remove the attackTarget's reception radius to mimick the Hero's body "touching" the target.
			distance -= attackTarget.ReceptionRadius;
			
			// Return true when the distance is within attack range.
			return distance <= unitAttack.AttackRange;
		}
	}
	
	/// <summary>
	/// Returns true if the AttackTarget is close enough for us to move towards the target
    /// This is always false if the unit can't move towards the target.
	/// </summary>
	public bool IsCloseToTargetForMovement
	{
		get
		{
			AttackableData attackTarget = AttackTarget;
			if (attackTarget == null)
			{
				return false;
			}
			
			// Units that don't move in range report true here as well, so GetCloserToTarget never
			// seeks for them.
			if (!unitAttack.MoveInRange)
			{
				return true;
			}
			
			// Get the distance from the attacking point to the attack target.
			Vector3 difference = unitAttack.AttackStartTransform.position - attackTarget.AttackTargetTransform.position;
			difference.z = 0;
			float distance = difference.magnitude;
			
			// Remove the attackTarget's reception radius to mimick the Hero's body "touching" the target.
			if (this.IsMeleeAttack)
                distance -= attackTarget.ReceptionRadius;
			
			// Return true when the distance is within attack range.
			return distance <= unitAttack.AttackRange;
		}
	}

    /// <summary>
    /// Get access to unit attack data
    /// </summary>
    public UnitAttackData AttackData
    {
        get
        {
            return this.unitAttack;
        }
    }

	/// <summary>
	/// Returns true if this unit has a target to attack.
	/// </summary>
	public bool HasTarget
	{
		get
		{
			// A target whose AttackableData is disabled counts as no target.
			return unitAttack.AttackTarget != null && unitAttack.AttackTarget.enabled;
		}
	}
	
    /// <summary>
    /// Gets or sets the unit's target to attack.  Setting it will rotate to that position.
    /// </summary>
	public AttackableData AttackTarget
	{
		get
		{
			return unitAttack.AttackTarget;
		}
		
		set
		{
            unitAttack.AttackTarget = value;

            // Facing only changes for a non-null target. Clearing the target leaves the facing as
            // it was.
            if ((unitAttack.AttackTarget != null) && (animationData != null))
            {
                this.animationData.SetFacingToTarget(unitAttack.AttackTarget.LocalTransform.GetPosition2D());
            }
        }
	}

	/// <summary>
	/// Gets the delay between attacks.
	/// </summary>
	public float AttackInterval
	{
		get
		{
			if (unitGear != null && unitGear.WeaponUID != -1)
            {
            }
			return this.unitStats.AttackSpeed;
		}
	}
	
	/// <summary>
	/// Returns the attack power based on damage and other multipliers, 1.0 when no multipliers apply.
	/// </summary>
	public float ChargePower
	{
		get
		{
            // The MaxMana check keeps the division away from zero. The result runs from 0.4^1.35 ≈
            // 0.29 at no mana up to 1.0 at full mana.
            if (unitAttack.UseChargeAttack && unitStats.MaxMana != 0)
            {
                float chargePower = unitStats.Mana / unitStats.MaxMana * 0.6f + 0.4f;
                chargePower = Mathf.Pow(chargePower, 1.35f);
                return chargePower;
            }
			return 1.0f; // No queued charge attack, normal attacks.
		}
	}
	
	/// <summary>
	/// Gets the attack power.
	/// </summary>
	public float AttackPower
	{
		get
		{
			if (unitGear != null && unitGear.WeaponUID != -1)
            {
            }
			return Mathf.Floor(this.unitStats.AttackPower);
		}
	}

	/// <summary>
	/// Gets if the attack is melee.
	/// </summary>
	protected bool IsMeleeAttack
	{
		get
		{
			return (unitAttack.ProjectilePrefab == null) || unitAttack.IsMeleeAttack;
		}
	}
	
	#endregion
	#region Public Methods
	
	/// <summary>
	/// Delays the next attack.
	/// </summary>
	public void DelayNextAttack()
	{
		this.lastAttackTime = Time.time;
	}
	
	/// <summary>
	/// Returns true if the target is further than the max follow distance.
	/// </summary>
	public bool IsTooFarFromTarget()
	{
        // Having no target counts as too far. The distance is taken from the unit's own transform,
        // not from the attack start point.
        if (!HasTarget)
        {
            return true;
        }
        Vector3 difference = this.LocalTransform.position - unitAttack.AttackTarget.LocalTransform.position;
        difference.z = 0;
        float distance = difference.magnitude;
        return distance > unitAttack.MaxFollowDistance;
	}
	
	/// <summary>
	/// Init values from a save state.
	/// </summary>
	public void InitFromCharacterSave(CharacterSaveState charState)
	{
		// Create textureInfo in the projectile prefab.
		if (this.animationData != null && this.unitStats.HeroClass == HeroClass.Range)
		{
			// Cache projectile texture info.
			int equipmentSlot = (int)EquipmentSlot.OffHand;  // Off hand.
			// Custom equipment in the slot takes precedence over active equipment.
			EquipmentData equipData = charState.customEquipment[equipmentSlot] != null ? charState.customEquipment[equipmentSlot] : charState.activeEquipment[equipmentSlot];
			if (equipData != null)
			{
				SmoothMoves.TextureAtlasDictionary atlasDict = this.animationData.UnitBoneAnimation.animationData.textureAtlasDictionary;
				int textureInfoIndex = atlasDict.keys.IndexOf(equipData.useAtlasName);
				if (textureInfoIndex != -1)
				{
					if (atlasDict.data[textureInfoIndex] != null)
					{
						SmoothMoves.TextureAtlas textureAtlas = atlasDict.data[textureInfoIndex];
						// Sets the atlas on the projectile prefab that ThrowProjectile later
						// instantiates from.
						this.unitAttack.ProjectilePrefab.GetComponent<SystemProjectile>().SetAtlas(textureAtlas, "offArrow");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reset the round count.
	/// </summary>
	public void ResetRoundCount()
	{
        unitAttack.AttacksThisRound = unitAttack.AttackPerRounds;
    }
	
	/// <summary>
	/// Moves closer to the target.
    /// Doesn't move if the unit can't move towards the target.
    /// </summary>
    public void GetCloserToTarget(bool usePathFinding = false)
    {
        // Units that don't move in range leave their movement untouched here.
        if (unitAttack.MoveInRange)
        {
            bool isCloseEnough = IsCloseToTargetForMovement;
            if (HasTarget && !isCloseEnough)
            {
                if (usePathFinding)
                {
                    this.movement.Pathfind(AttackTarget.transform.position);
                }
                else
                {
                    this.movement.Seek(AttackTarget.transform.position);
                }
            }
            else
            {
                // Stops when there is no target or the target is already close enough.
                this.movement.StopMoving();
            }
        }
    }
	
	/// <summary>
	/// Attack the target when enough time has passed.
	/// </summary>
	public void AttackWhenReady()
	{
		if (HasTarget && this.IsReadyToAttack && this.IsCloseToTargetForAttack)
		{
            // Once a limited round is used up, the target is dropped instead of attacked.
            // ResetRoundCount refills the count.
            if (unitAttack.AttackPerRounds != 0 && unitAttack.AttacksThisRound <= 0)
            {
                unitAttack.AttackTarget = null;
            }
            else
            {
                // Attack.
                Attack(this.AttackTarget);
            }
		}
	}
	
	/// <summary>
	/// Attack the specified attackable.
	/// </summary>
	/// <param name='attackable'>
	/// Attackable.
	/// </param>
	public void Attack(AttackableData attackable)
	{
        if (unitGear != null && unitGear.WeaponUID != -1)
        {
        }

		// Do we need to play attack sound?
		if (this.audioData!=null && !string.IsNullOrEmpty(this.audioData.OnAttackEvent))
		{
			AkSoundEngine.PostEvent(this.audioData.OnAttackEvent, this.gameObject);
		}if (this.monsterAudioData!=null && !string.IsNullOrEmpty(this.monsterAudioData.OnAttackEvent))
		{
			AkSoundEngine.PostEvent(this.monsterAudioData.OnAttackEvent, this.gameObject);
		}
		// Ranged attacks only start the animation here. The projectile is thrown later, from the
		// "projectile" animation trigger.
		if (this.IsMeleeAttack)
		{
			this.AttackMelee(attackable);
		}
		else
		{
			this.AttackRange(attackable);
		}
		
		// Delay to next attack time.
		lastAttackTime = Time.time;
        // The count also drops below zero for units with AttackPerRounds 0, where it is never
        // checked. For example, with 3 per round the third attack reaches 0 and adds RoundDelay to
        // the wait.
        unitAttack.AttacksThisRound--;
        if (unitAttack.AttackPerRounds != 0 && unitAttack.AttacksThisRound == 0)
        {
            lastAttackTime += unitAttack.RoundDelay;
        }
	}

	/// <summary>
	/// Actually perform a melee attack on the target.
	/// </summary>
	protected void AttackMelee(AttackableData attackable)
	{
        // A direct hit is applied when ThrowProjectile neither launched a projectile nor hit directly.
        if (!this.ThrowProjectile(attackable))
        {
            Vector2 direction = (attackable.AttackTargetTransform.GetPosition2D() - AttackData.AttackStartTransform.GetPosition2D()).normalized;
            AttackDescription attackDescription = new AttackDescription(direction, AttackPower, unitAttack.AttackFaction, this.gameObject);
            attackDescription.CanBeBlocked = true;
            attackable.AddAttack(attackDescription);
        }

        if (this.AttackData.AttackEffect != null)
        {
            var explosion = Instantiate(AttackData.AttackEffect, new Vector3(attackable.AttackTargetTransform.position.x, attackable.AttackTargetTransform.position.y, -20), Quaternion.identity) as ParticleSystem;
            // The effect is parented to the scene, not the unit, so it does not follow the
            // attacker.
            explosion.transform.parent = MainEngine.FindParentScene(this.LocalTransform).LocalTransform;
            explosion.Play();
        }

		if (this.animationData != null)
		{
			// Layer 1 plays over lower-layer animations. WrapMode.Once plays the attack a single
			// time, and StopSameLayer cuts any other layer-1 clip.
			this.animationData.UnitBoneAnimation.animation[this.animationData.AttackAnimationName].layer = 1;
			this.animationData.UnitBoneAnimation.animation[this.animationData.AttackAnimationName].wrapMode = WrapMode.Once;
			this.animationData.UnitBoneAnimation.Play(this.animationData.AttackAnimationName, PlayMode.StopSameLayer);
		}
	}
	
	private bool ThrowProjectile(AttackableData attackable)
	{
        if (this.unitAttack.ProjectilePrefab == null)
        {
            return false;
        }

        Transform arrowTransform = null;
        if (this.animationData != null)
        {
            // The spawn point is the first bone found of "Arrow", "weapon" and "Main", then
            // AttackStartTransform.
            arrowTransform = this.animationData.UnitBoneAnimation.GetBoneTransform("Arrow");
        }
        if (this.animationData != null && arrowTransform == null)
        {
            arrowTransform = this.animationData.UnitBoneAnimation.GetBoneTransform("weapon");
        }
        if (this.animationData != null && arrowTransform == null)
        {
            arrowTransform = this.animationData.UnitBoneAnimation.GetBoneTransform("Main");
        }
        if (arrowTransform == null)
        {
            arrowTransform = AttackData.AttackStartTransform;
        }


        // Close enough to do normal attack.
        Vector2 targetDiff = attackable.AttackTargetTransform.GetPosition2D() - arrowTransform.GetPosition2D();
        float targetDistance = targetDiff.magnitude;
        // Monster attacks within 80 units of the spawn point hit directly instead of spawning a
        // projectile. That hit counts as thrown, so a melee attack does not hit again.
        if (targetDistance < 80 && AttackData.AttackFaction == AttackFaction.Monsters)
        {
            Vector2 direction = (attackable.AttackTargetTransform.GetPosition2D() - AttackData.AttackStartTransform.GetPosition2D()).normalized;
            AttackDescription attackDescription = new AttackDescription(direction, AttackPower, unitAttack.AttackFaction, this.gameObject);
            attackDescription.CanBeBlocked = true;
            attackable.AddAttack(attackDescription);
            return true;
        }
        else
        {
            // Create the projectile.
            Vector2 direction = targetDiff.normalized;
            ProjectileData projectileObject = Instantiate(unitAttack.ProjectilePrefab) as ProjectileData;
            projectileObject.transform.parent = this.LocalScene.transform;
            projectileObject.AttackDescription = new AttackDescription(direction, AttackPower, unitAttack.AttackFaction, this.gameObject, attackable);
            projectileObject.AttackDescription.CanBeBlocked = true;
            if (unitAttack.AttackPerRounds != 0)
            {
                // Splits damage over the round. For example, 4 attacks per round gives 0.25 per
                // projectile.
                projectileObject.AttackDescription.DamageRatio = 1.0f / unitAttack.AttackPerRounds;
            }
            projectileObject.MovementRange = this.unitAttack.AttackRange;
            if (unitStats.HeroClass == HeroClass.Magic)
            {
                // ChargePower reads the current mana, so it must be taken before the mana is reset
                // below.
                projectileObject.InitMagicAttack(this.ChargePower, this.unitStats);
            }
            if (unitAttack.UseChargeAttack && unitStats.MaxMana != 0)
            {
                unitStats.Mana = 0;
            }

            projectileObject.transform.SetPosition2D(arrowTransform.position);
            // Set after parenting, so the offset is relative to the depth the projectile already
            // has.
            projectileObject.transform.SetDepth(projectileObject.transform.GetDepth() - 0.25f);
        }
        return true;
    }
		
	/// <summary>
	/// Actually perform a range attack on the target.
	/// </summary>
	protected void AttackRange(AttackableData attackable)
    {
        // Kept so the animation trigger knows what to shoot at. It is not cleared after a throw.
        attackTarget = attackable;

        if (this.animationData != null)
        {
            this.animationData.UnitBoneAnimation.animation[this.animationData.AttackAnimationName].layer = 1;
            this.animationData.UnitBoneAnimation.animation[this.animationData.AttackAnimationName].wrapMode = WrapMode.Once;
            this.animationData.UnitBoneAnimation.CrossFade(this.animationData.AttackAnimationName);
        }
    }

    private void OnAnimationTrigger(SmoothMoves.UserTriggerEvent animEvent)
    {
        // Each "projectile" tag in the attack animation throws one projectile at the last stored
        // target.
        if (animEvent.tag == "projectile" && attackTarget != null)
        {
            this.ThrowProjectile(attackTarget);
        }
    }
	
	#endregion
	#region Monobehaviors
	
	/// <summary>
	/// Get required components.
	/// </summary>
	protected void Awake()
	{
        unitAttack = GetComponent<UnitAttackData>();
        unitStats = GetComponent<UnitStatsData>();
		movement = this.GetComponent<MovementData>();
        unitGear = GetComponent<UnitGearData>();
        animationData = GetComponent<UnitAnimationData>();
		audioData = this.GetComponent<AdventurerAudioData>();
		monsterAudioData = this.GetComponent<MonsterAudioData>();
        // Registering the trigger here ties ranged projectiles to the attack animation's events.
        if (animationData != null)
        {
            animationData.UnitBoneAnimation.RegisterUserTriggerDelegate(OnAnimationTrigger);
        }


        lastAttackTime = 0;
	}
	
	protected void FixedUpdate()
	{
	}
	
	#endregion
	#region Protected Members

	/// <summary>
	/// Attack settings of the unit.
	/// </summary>
	protected UnitAttackData unitAttack;

	/// <summary>
	/// Movement component of the unit.
	/// </summary>
	protected MovementData movement;

	/// <summary>
	/// Stats of the unit.
	/// </summary>
	protected UnitStatsData unitStats;

	/// <summary>
	/// Gear of the unit, if any.
	/// </summary>
	protected UnitGearData unitGear;

	/// <summary>
	/// Animation component of the unit, if any.
	/// </summary>
	protected UnitAnimationData animationData;

	/// <summary>
	/// Adventurer sound events, if any.
	/// </summary>
	protected AdventurerAudioData audioData;

	/// <summary>
	/// Monster sound events, if any.
	/// </summary>
	protected MonsterAudioData monsterAudioData;
	
	/// <summary>
	/// Time when the unit attacked last.
	/// </summary>
	protected float lastAttackTime;

    /// <summary>
    /// Target to attack.
    /// </summary>
    protected AttackableData attackTarget;

	#endregion
}
