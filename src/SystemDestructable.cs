/*
 * Turns the attacks queued on an AttackableData into hits on a breakable object. Once hitsRequired
 * hits are reached, it swaps to the destroyed sprite, stops taking attacks and collisions, drops
 * any treasure and raises Break.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(DestructableData))]
[RequireComponent (typeof(tk2dSprite))]
[RequireComponent (typeof(AttackableData))]
public class SystemDestructable : BaseSystem {
	protected tk2dSprite sprite;
	protected AttackableData attackableData;
	protected DestructableData destructableData;
	protected MovementData movementData;
	protected ParticleSystem damageEffect;
	
	protected override void Awake() {
		base.Awake();
		attackableData = GetComponent<AttackableData>();
		destructableData = GetComponent<DestructableData>();
		sprite = GetComponent<tk2dSprite>();
		movementData = GetComponent<MovementData>();
	}
	
	protected void FixedUpdate() {
		List<AttackDescription> attacks = attackableData.Attacks;
		// Every queued attack counts as one hit whatever its damage: with hitsRequired 3,
		// hitsTaken 1 and three attacks queued, the second attack breaks the object.
		for(int i = 0; i < attacks.Count; i++) {
			destructableData.hitsTaken++;
			if(destructableData.damageEffect != null) {
				ParticleSystem effectInstance = GameObject.Instantiate(destructableData.damageEffect, transform.position, Quaternion.identity) as ParticleSystem;
				effectInstance.transform.parent = MainEngine.FindParentScene(transform).transform;
				effectInstance.Play();
			}
			AkSoundEngine.PostEvent("Play_Crate_Hit", gameObject);
			if(destructableData.hitsTaken >= destructableData.hitsRequired) {
				GameScene.Instance.FindLevelStatsData().LogEvent(GameplayEventInt.CrateBroken);
				sprite.spriteId = sprite.GetSpriteIdByName(destructableData.destroyedStateSpriteName);
				attackableData.enabled = false;
				if(movementData != null) {
					movementData.AllowCollisions = false;
				}
				LocalTransform.SetDepth(destructableData.destroyedDepth);
				// Loot drops only if a TreasureDropData is attached.
				if(this.HasComponent<TreasureDropData>()) {
					GetComponent<TreasureDropData>().DropLoot();
				}
				destructableData.Break();
				// The attacks left in this step hit a broken crate and count no more.
				break;
			}
		}
		// The queue is emptied each physics step, so no attack is counted twice.
		attacks.Clear();
	}
}
