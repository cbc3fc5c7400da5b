/*
 * Drives one bat each physics tick: it wanders at one speed while it has no target and chases and
 * attacks at another once it has one. Targets come from player units entering its trigger, from
 * hits it takes, or from the swarm, which hands one bat's target to every bat. Without a target
 * the bat is periodically steered back toward the swarm's center. Its anger flag sets a Wwise
 * switch. The swarm sets ParentRegion when spawning the bat, and the hit, trigger and tick paths
 * all rely on it.
 */
using System;
using UnityEngine;


[RequireComponent(typeof(UnitStatsData))]
[RequireComponent(typeof(MovementData))]
[RequireComponent(typeof(ServiceUnitAttack))]
[RequireComponent(typeof(UnitAttackData))]
public class SystemBatAI : BaseSystem
{
	protected UnitStatsData unitStats;
	protected MovementData movement;
	protected UnitAttackData unitAttack;
	protected AttackableData attackable;
	protected MonsterAudioData audioData;
	protected UnitAnimationData animationData;
	protected ServiceUnitAttack attackSystem;
	protected SystemBatSwarm batParentRegion;
	
	[SerializeField]
	protected float wanderSpeed;
	
	[SerializeField]
	protected float attackSpeed;
	
	protected float nextGetBackTime;
	
	protected Vector2 initialPosition;
	protected float nextTargetSearch;
	
	public bool IsAngry
	{
		get
		{
			return isAngry;
		}
		protected set
		{
			// Only a real change posts a switch. Angry selects AngrySwitch and calm selects
			// CalmSwitch, and either is skipped when the audio data or the switch name is missing.
			if (isAngry == value)
			{
				return;
			}
			
			isAngry = value;
			
			if (isAngry && audioData != null && !string.IsNullOrEmpty(audioData.AngrySwitch))
			{
				AkSoundEngine.SetSwitch("Bats",audioData.AngrySwitch,LocalGameObject);
			}
			if (!isAngry && audioData != null && !string.IsNullOrEmpty(audioData.CalmSwitch))
			{
				AkSoundEngine.SetSwitch("Bats",audioData.CalmSwitch,LocalGameObject);
			}
		}
	}
	
	public SystemBatSwarm ParentRegion
	{
		get
		{
			return batParentRegion;
		}
		set
		{
			batParentRegion = value;
		}
	}
	
	protected bool isAngry;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		unitStats = GetComponent<UnitStatsData>();
		movement = GetComponent<MovementData>();
		unitAttack = GetComponent<UnitAttackData>();
		attackSystem = GetComponent<ServiceUnitAttack>();
		attackable = GetComponent<AttackableData>();   
		audioData = GetComponent<MonsterAudioData>();
		animationData = GetComponent<UnitAnimationData>();
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		
		if(audioData != null)
		{
			// Stops every sound posted on this bat's object so that none outlive it.
			AkSoundEngine.StopAll(LocalGameObject);
		}
	}
	
	private void SetNextGetBackTime ()
	{
		// Random.value lies between 0 and 1, so the next return comes 5 to 15 seconds ahead; at
		// time 100 with a value of 0.3 it is 108.
		nextGetBackTime = Time.time + UnityEngine.Random.value * 10 + 5;
	}
	
	private bool ShouldGetBack ()
	{
		return Time.time > nextGetBackTime;
	}
	
	protected override void Start ()
	{
		base.Start ();
		
		// isAngry starts false, so this assignment returns early and posts no calm switch.
		IsAngry = false;
		
		if(audioData != null && !string.IsNullOrEmpty(audioData.OnIdleStartEvent))
		{
			AkSoundEngine.PostEvent(audioData.OnIdleStartEvent,LocalGameObject);
		}
		
		SetNextGetBackTime ();
	}
	
	protected override void RegisterDataEvents ()
	{
		unitStats.OnHealthChanged += OnMonsterHealthChanged;
		
		if (attackable != null)
		{
			attackable.OnAddAttackModifier += OnAttackedReceived;
		}
	}
	
	protected override void UnregisterDataEvents ()
	{
		unitStats.OnHealthChanged -= OnMonsterHealthChanged;
		
		if (attackable != null)
		{
			attackable.OnAddAttackModifier -= OnAttackedReceived;
		}
	}
	
	protected void OnMonsterHealthChanged (UnitStatsData stats, float previousHealth)
	{
		// Only a drop to zero or below stops the idle sound; other health changes are ignored.
		if(stats.Health <= 0 && audioData != null && !string.IsNullOrEmpty(audioData.OnIdleStopEvent))
		{
			AkSoundEngine.PostEvent(audioData.OnIdleStopEvent,LocalGameObject);
		}
	}
	
	protected void OnAttackedReceived (AttackDescription description)
	{
		// A player's hit on a bat with no current target is made critical, using the attacker's
		// own critical multiplier, or 1.5 when the attacker has no stats.
		if (attackSystem.AttackTarget == null && description.AttackerFaction == AttackFaction.Player)
		{
			UnitStatsData attackerStats = description.Attacker.GetComponent<UnitStatsData>();
			
			if (attackerStats == null)
			{
				description.CriticalMultiplier = 1.5f;
			}
			else
			{
				description.CriticalMultiplier = attackerStats.CriticalMultiplier;
			}
			
			description.IsCritical = true;
		}
		
		// Any attacker with AttackableData, of any faction, becomes this bat's target and then the
		// whole swarm's. A bomb's blast has no attacker.
		AttackableData attackableData = null;
		if (description.Attacker != null)
		{
			attackableData = description.Attacker.GetComponent<AttackableData>();
		}
		
		if (attackableData != null)
		{
			attackSystem.AttackTarget = attackableData;
			if (attackSystem.AttackTarget != null)
			{
				batParentRegion.OnAttackedSwarm(attackSystem.AttackTarget);	
			}
		}
	}
	
	protected void OnTriggerEnter (Collider other)
	{
		AttackableData target = null;
		
		if (other.attachedRigidbody == null)
		{
			target = other.GetComponent<AttackableData>();
		}
		else
		{
			target = other.attachedRigidbody.GetComponent<AttackableData>();
		}
		
		if (target != null && target.enabled && target.Faction == AttackFaction.Player)
		{	
			batParentRegion.OnAttackedSwarm(target);
			attackSystem.AttackTarget = target;
		}
	}
	
	protected void OnTriggerStay (Collider other)
	{		
	}
	
	protected void OnTriggerExit (Collider other)
	{		
	}
	
	public void SetAttackTarget(AttackableData attackTarget)
	{
		attackSystem.AttackTarget = attackTarget;
		IsAngry = true;
	}
	
	public void BackToCenter(Vector2 position)
	{	
		// Atan2 turns the offset to the point into a wander heading; an offset of (0, 2) gives
		// pi/2 radians, straight up. The timer is restarted so the bat is not pulled back again
		// right away.
		Vector2 diff = position - TransformExt.GetPosition2D(LocalTransform);
		float ang = Mathf.Atan2(diff.y,diff.x);
		
		movement.WanderAngle = ang;
		
		SetNextGetBackTime();
	}
	
	protected void FixedUpdate ()
	{	
		// A disabled target is dropped and replaced by the adventurer party's leader when there is
		// one, so the bat keeps attacking.
		if (attackSystem.AttackTarget != null && !attackSystem.AttackTarget.enabled)
		{
			attackSystem.AttackTarget = null;
			//If adventurer is around, attack it
			ServiceAdventurerPartyMember adventurerLeader = GameScene.Instance.AdventurerParty.Leader;
			if (adventurerLeader != null)
			{
				attackSystem.AttackTarget = adventurerLeader.GetComponent<AttackableData>();
			}
		}
		
		if (attackSystem.AttackTarget == null)
		{
			IsAngry = false;
			// With no target the bat calms down and, once the timer has run out, turns back toward
			// the swarm's center.
			if (ShouldGetBack())
			{
				BackToCenter(batParentRegion.LocalTransform.position);
			}
		}
		
		// A target that is too far away is given up and the bat heads back; it only turns calm on
		// the next tick, when the no-target branch runs.
		if (attackSystem.AttackTarget != null && attackSystem.IsTooFarFromTarget())
		{
			attackSystem.AttackTarget = null;
			BackToCenter(batParentRegion.LocalTransform.position);
		}
		
		// Speed is set before each move call, so a switch between wandering and chasing takes
		// effect on the same tick.
		if (attackSystem.AttackTarget == null)
		{
			movement.MaxSpeed = wanderSpeed;
			movement.Wander();
		}
		else
		{	

			movement.MaxSpeed = attackSpeed;
			attackSystem.GetCloserToTarget(false);
			attackSystem.AttackWhenReady();
		}
	}

	public void OnSceneActivated()
	{
		// Dead bats keep their current animation; only live ones go back to idle.
		if (unitStats.Health > 0)
        {
            animationData.UnitBoneAnimation.Play (animationData.IdleAnimationName);
        }
	}
}
