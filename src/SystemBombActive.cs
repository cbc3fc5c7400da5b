/*
 * Runs a bomb from lit fuse to removal. Activation shows the fuse animation, and FixedUpdate
 * counts fuse time up to the fuse duration. The bomb then plays its explosion effect and sound and
 * damages each enabled attackable found in its sphere. The object is destroyed on a later tick,
 * once the effect has stopped.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(BombActiveData))]
public class SystemBombActive : BaseSystem
{
    // Data
    protected BombActiveData bombActiveData;
    protected SphereCollider sphereCollider;

    protected override void Awake ()
	{
		base.Awake ();
		
	    bombActiveData = GetComponent<BombActiveData> ();
		sphereCollider = GetComponent<SphereCollider> ();							
	}
	
	protected override void Start ()
	{
		base.Start();	
		
		// A bomb whose fuse is already lit at start gets the same setup the activation event
		// gives.
		if (bombActiveData.fuseIsActive)
	    {
	        OnBombActivated(bombActiveData);
	    }
	}
	
	protected override void RegisterDataEvents()
	{
		bombActiveData.OnBombActivated += OnBombActivated;	    
	}

	protected override void UnregisterDataEvents()
	{
		bombActiveData.OnBombActivated -= OnBombActivated;
	}

	protected void OnBombActivated (BombActiveData data)
    {						       		
        bombActiveData.animationRenderer.enabled = true;
        bombActiveData.boneAnimation.Play("Explode");						
    }

	protected void ApplyDamage()
	{
		// The sphere is centered on the collider's center in world space. Each collider found
		// resolves to the AttackableData on its rigidbody when it has one, and otherwise on
		// itself.
		Collider[] colliders = Physics.OverlapSphere(LocalTransform.TransformPoint(sphereCollider.center), sphereCollider.radius);
		foreach (var collider in colliders)
		{
			AttackableData attackableData=null;
			if (collider.attachedRigidbody == null)
			{
				attackableData = collider.GetComponent<AttackableData>();
			}
			else
			{
				attackableData = collider.attachedRigidbody.GetComponent<AttackableData>();
			}
			
			if (attackableData != null && attackableData.enabled)
			{
				Vector3 direction = this.LocalTransform.DirectionTo(attackableData.LocalTransform);
                // explosionDamage is sent as a percentage-based attack of the Bomb faction,
                // directed from the bomb toward the target.
                AttackDescription attackDescription = new AttackDescription((Vector2)direction, bombActiveData.explosionDamage, AttackFaction.Bomb);
				attackDescription.IsPercentageBased = true;
				attackableData.AddAttack(attackDescription);
			}
		}
	}

    protected void FixedUpdate ()
    {
		if (bombActiveData.isExploding && bombActiveData.explosionEffect.isStopped)
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        if (bombActiveData.fuseIsActive)
        {
			// Sum Up Delta
            bombActiveData.fuseProgress += Time.deltaTime;
			
			// Check Explosion
            if (bombActiveData.fuseProgress >= bombActiveData.fuseDuration)
            {				
				// Disable Fuse
                bombActiveData.animationRenderer.enabled = false;
				
				// Trigger Explotion VFX				
				bombActiveData.explosionEffect.Simulate(0.005f,true);
				bombActiveData.explosionEffect.Play();   
				AkSoundEngine.PostEvent("Play_Bomb_Explode",gameObject);
				
				// Apply Damage
				this.ApplyDamage();				
				
				// Clean up
                bombActiveData.fuseIsActive = false;
                bombActiveData.isExploding = true;
            }
        }							
    }
}
