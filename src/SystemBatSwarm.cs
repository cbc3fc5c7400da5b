/*
 * Owns a group of bats: it spawns batCount copies of the prefab as children at its own origin,
 * passes an attacker reported by any bat on to all of them, and steers a bat back toward its
 * center when it leaves the swarm's trigger volume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SystemBatSwarm : BaseSystem
{
	[SerializeField]
	protected SystemBatAI batPrefab;
	
	[SerializeField]
	protected int batCount;
	
	protected List<SystemBatAI> bats;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		bats = new List<SystemBatAI>();
		
		for (int i=0; i<batCount; i++)
		{
			SystemBatAI bat = UnityEngine.Object.Instantiate(batPrefab) as SystemBatAI;
			bat.ParentRegion = this;
			bat.transform.parent = this.transform;
			bat.transform.SetLocalPosition2D(Vector2.zero);
			AddBat(bat);
		}
	}
	
	public void AddBat (SystemBatAI batAI)
	{
		bats.Add(batAI);
	}
	
	public void OnAttackedSwarm (AttackableData attackable)
	{
		for(int i = 0; i < bats.Count; ++i)
		{
			SystemBatAI bat = bats[i];
			// Destroyed bats stay in the list and test as null, so they are skipped.
			if (bat != null)
			{
				bat.SetAttackTarget(attackable);
			}
		}
	}

	protected void OnTriggerExit (Collider other)
	{	
		SystemBatAI bat = null;
		
		if (other.attachedRigidbody == null)
		{
			bat = other.GetComponent<SystemBatAI>();
		}
		else
		{
			bat = other.attachedRigidbody.GetComponent<SystemBatAI>();
		}
		
		if (bat != null)
		{
			bat.BackToCenter(LocalTransform.position);
		}
	}

	protected void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.25f);
        Gizmos.DrawCube(transform.position, collider.bounds.size);
        Gizmos.color = Color.white;
    }
}
