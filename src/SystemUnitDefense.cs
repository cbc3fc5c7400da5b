/*
 * Resolves the damage queued on a unit's attackable component once per physics step and plays the
 * matching feedback. FixedUpdate first syncs the invulnerability effect and its start and stop
 * sounds. Each queued attack is then turned into final damage, which is absorbed by
 * invulnerability, blocked by chance or subtracted from a running health value, and the queue is
 * emptied. The clamped result is written to the unit stats once; at zero the kill is logged,
 * achievements are reported, the death animation is left behind and the unit is deactivated.
 * Health-change events add heal text and death sounds, and level-end states stop a running
 * protection sound.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AttackableData))]
[RequireComponent(typeof(UnitStatsData))]
public class SystemUnitDefense : BaseSystem {
	protected AttackableData attackableData;
	protected UnitStatsData unitStats;
	protected LevelStatsData levelStats;
	protected LevelStateData levelState;
	protected UnitGearData unitGear;
	protected UnitDefenseData defenseData;
	protected AdventurerAudioData adventurerAudioData;
	protected UnitAnimationData animationData;
	protected MonsterAudioData monsterAudio;
	/// <summary>
	/// Set once a stop sound is posted so FixedUpdate and the level-end handler do not post it
	/// twice; cleared when the effect starts again.
	/// </summary>
	protected bool stoppedInvulnerabilitySound;

	protected override void Awake() {
		base.Awake();
		attackableData = GetComponent<AttackableData>();
		unitStats = GetComponent<UnitStatsData>();
		unitGear = GetComponent<UnitGearData>();
		defenseData = GetComponent<UnitDefenseData>();
		adventurerAudioData = GetComponent<AdventurerAudioData>();
		animationData = GetComponent<UnitAnimationData>();
		monsterAudio = GetComponent<MonsterAudioData>();
		if(defenseData != null) {
			// Defense data is optional; Init runs only when it exists, and later code null-checks
			// it the same way.
			defenseData.Init(LocalTransform, unitStats);
		}
	}

	protected override void Start() {
		base.Start();
		levelStats = GameScene.Instance.FindLevelStatsData();
		levelState = GameScene.Instance.FindLevelStateData();
	}

	protected override void RegisterDataEvents() {
		attackableData.OnAddAttackModifier += OnAddAttackModifier;
		unitStats.OnHealthChanged += OnUnitHealthChanged;
		GameScene.Instance.FindLevelStateData().OnLevelStateChanged += OnLevelStateChanged;
	}

	protected override void UnregisterDataEvents() {
		attackableData.OnAddAttackModifier -= OnAddAttackModifier;
		unitStats.OnHealthChanged -= OnUnitHealthChanged;
		LevelStateData levelState = GameScene.Instance.FindLevelStateData();
		if(levelState != null) {
			levelState.OnLevelStateChanged -= OnLevelStateChanged;
		}
	}

	protected void OnSceneActivated() {
		if(unitStats.DeadOnStart) {
			animationData.UnitBoneAnimation.gameObject.SetActive(false);
		}
	}

	protected void OnUnitHealthChanged(UnitStatsData stats, float previousHealth) {
		// Example: health going from 10.4 to 20 heals 9.6, which is rounded and shown as "+10".
		if(previousHealth < stats.Health) {
			if(defenseData != null && defenseData.HealEffect) {
				float healAmount = stats.Health - previousHealth;
				healAmount = Mathf.Round(healAmount);
				LocalScene.FloatingText.SpawnText(LocalTransform.position, "+" + healAmount.ToString("0"), Fonts.HealFont, Color.white, Vector2.up, 4f, 2f);
				defenseData.HealEffect.Play();
				AkSoundEngine.PostEvent ("Play_Healing", gameObject);
			}
		}
		if(stats.Health <= 0f) {
			if(adventurerAudioData != null && !string.IsNullOrEmpty(adventurerAudioData.OnDeathEvent)) {
				AkSoundEngine.PostEvent(adventurerAudioData.OnDeathEvent, LocalGameObject);
			}
		}
	}

	protected void FixedUpdate() {
		if (defenseData != null) {
			// Effect and sound change only on transitions: play when invulnerable and stopped,
			// stop when vulnerable and playing.
			if (unitStats.IsInvulnerable) {
				if (defenseData.InvulnerableEffect != null && defenseData.InvulnerableEffect.isStopped) {
					defenseData.InvulnerableEffect.Play ();
					AkSoundEngine.PostEvent ("Start_Protection",gameObject);
					stoppedInvulnerabilitySound = false;
				}
			} else {
				if (defenseData.InvulnerableEffect != null && defenseData.InvulnerableEffect.isPlaying) {
					defenseData.InvulnerableEffect.Stop ();
					if (!stoppedInvulnerabilitySound) {
						AkSoundEngine.PostEvent ("Stop_Protection", gameObject);
					}
					stoppedInvulnerabilitySound = true;
				}
			}
		}

		List<AttackDescription> attacks = attackableData.Attacks;
		AttackFaction lastAttack = AttackFaction.Destructable;
		GameObject lastAttacker = null;
		float newHealth = unitStats.Health;
		for(int i = 0; i < attacks.Count; ++i) {
			AttackDescription a = attacks[i];
			// Damage is overwritten in place, so each description holds its final value from here
			// on; clearing the list below keeps it from being processed again.
			if(a.IsPercentageBased) {
				a.Damage = MainEngine.CombatRules.ComputePercentageDamage(unitStats.MaxHealth, a.Damage);
			} else {
				a.Damage = MainEngine.CombatRules.ComputeDamage(a.Damage, unitStats.Defense, a.DamageRatio);
			}
			if(a.IsCritical) {
				// The multiplier applies after defense, so it scales the already reduced value.
				a.Damage *= a.CriticalMultiplier;
			}
			// Invulnerability is checked before blocking: absorbed damage counts toward
			// achievements but never lowers health.
			if(unitStats.IsInvulnerable) {
				unitStats.AbsorbedInvulnerabilityDamage += a.Damage;
				if(unitStats.AbsorbedInvulnerabilityDamage >= AchievementHelper.AbsorbedDamageTarget) {
					AchievementHelper.ReportProgress(AchievementHelper.Invincible,1);
				}
				if(a.AttackerFaction == AttackFaction.Bomb) {
					AchievementHelper.ReportProgress(AchievementHelper.PerfectPlan,1);
				}
				if(a.AttackerFaction == AttackFaction.Traps) {
					ServiceTrap trap = a.Attacker.GetComponent<ServiceTrap>();
					if(trap.trapType == TrapType.Fire) {
						AchievementHelper.ReportProgress(AchievementHelper.FireProtection,1);
					}
				}
				LocalScene.FloatingText.SpawnText(LocalTransform.position, LocalizationManager.String("ingame_protected"), Fonts.CombatStatusFont, Color.white, Vector2.up, 2.5f, 1f);
			} else if(a.CanBeBlocked && unitStats.BlockChance > 0f && UnityEngine.Random.value < unitStats.BlockChance) {
				LocalScene.FloatingText.SpawnText(LocalTransform.position, LocalizationManager.String("ingame_blocked"), Fonts.CombatStatusFont, Color.white, Vector2.up, 2.5f, 1f);
			} else {
				if (defenseData != null && defenseData.CantDieInTutorial && MainEngine.PlayerProgress.ExpeditionState.currentLevelPack == "tutorial") {
					// Example: with 5 health left and a 12-damage hit, damage becomes 4, leaving
					// 1; the number shown changes too.
					a.Damage = Mathf.Min(a.Damage, newHealth - 1);
				}
				// newHealth is a running total, so several hits in one step stack before the stats
				// are written.
				newHealth -= a.Damage;
				if(attackableData.Faction == AttackFaction.Allies) {
					AchievementHelper.DidTakeDamage = true;
				}
				Fonts damageFont = Fonts.HitFont;
				if(a.IsCritical) {
					damageFont = Fonts.CriticalHitFont;
					LocalScene.FloatingText.SpawnText(LocalTransform.position, LocalizationManager.String("ingame_critical"), Fonts.CombatStatusFont, Color.white, Vector2.up, 2.5f, 1f);
				}
				LocalScene.FloatingText.SpawnText(LocalTransform.position, a.Damage.ToString(), damageFont, Color.white, Vector2.up, 4f, 2f);
				levelStats.LogEvent(attackableData.Faction == AttackFaction.Allies ? 
					GameplayEventFloat.AdventurerDamageTaken : GameplayEventFloat.MonsterDamageTaken, a.Damage);
				if(defenseData != null && defenseData.HitEffect != null) {
					// Emits a burst equal to the emission rate all at once.
					defenseData.HitEffect.Emit((int)defenseData.HitEffect.emissionRate);
					// The hurt sound is skipped for a hit that takes the running health to zero or
					// below, leaving that to the death sound.
					if (adventurerAudioData != null && !string.IsNullOrEmpty(adventurerAudioData.OnHurtEvent) && newHealth > 0) {
						if (a.AttackerFaction == AttackFaction.Monsters)
							AkSoundEngine.SetSwitch("Type_of_Impact", "Enemy", LocalGameObject);
						else if (a.AttackerFaction == AttackFaction.Traps) {
							ServiceTrap trap = a.Attacker.GetComponent<ServiceTrap>();
							switch (trap.trapType) {
							case TrapType.Fire:
								AkSoundEngine.SetSwitch ("Type_of_Impact", "Fire", LocalGameObject);
								break;
							case TrapType.Sawblade:
								AkSoundEngine.SetSwitch ("Type_of_Impact", "Saw", LocalGameObject);
								break;
							case TrapType.Spinning:
								AkSoundEngine.SetSwitch ("Type_of_Impact", "Enemy", LocalGameObject);
								break;
							}
										
						} else
							AkSoundEngine.SetSwitch ("Type_of_Impact", "Enemy", LocalGameObject);
						AkSoundEngine.PostEvent(adventurerAudioData.OnHurtEvent, LocalGameObject);
							
					}
				}
			}
		}
		string attackerName = string.Empty;
		// The hit animation blends in once per step, however many attacks landed.
		if(animationData != null && attacks.Count > 0 && !string.IsNullOrEmpty(animationData.HitAnimationName)) {
			animationData.UnitBoneAnimation.Blend(animationData.HitAnimationName, 20f);
		}
		if(attacks.Count > 0 && attacks[attacks.Count - 1].Attacker != null) {
			attackerName = attacks[attacks.Count - 1].Attacker.name;
		}
		// Only the last attack in the queue counts as the killing blow for the achievements below.
		if(attacks.Count > 0) {
			lastAttack = attacks[attacks.Count - 1].AttackerFaction;
			lastAttacker = attacks[attacks.Count - 1].Attacker;
		}
		// Cleared before health is written, so each attack is applied once.
		attacks.Clear();
		// Clamped at zero, so the death branch below tests for exactly 0.
		unitStats.Health = Mathf.Max(0f, newHealth);
		if(unitStats.Health == 0f) {
			levelStats.LogEvent(attackableData.Faction == AttackFaction.Allies ? GameplayEventInt.AdventurerKilled : GameplayEventInt.MonsterKilled);
			if(attackableData.Faction == AttackFaction.Monsters) {
				AchievementHelper.ReportProgress(AchievementHelper.DefeatMonsters,1);
				if(MainEngine.PlayerProgress.ExpeditionState.currentLevelPack != "tutorial") {
					// Executioner needs the kill count to equal the created-monster count after
					// this kill is logged.
					if(levelStats.GetValue(GameplayEventInt.MonsterKilled) == levelStats.GetValue(GameplayEventInt.MonsterCreated)) {
						AchievementHelper.ReportProgress(AchievementHelper.Executioner,1);
					}
					AchievementHelper.ReportProgress(AchievementHelper.FirstMonsterKill,1);
				}
				ServiceAdventurerPartyMember hero = GameScene.Instance.AdventurerParty.Leader;
				if(hero != null) {
					// Example: a level 7 monster against a level 4 leader gives 3, which is
					// reported if it reaches the helper's threshold.
					int levelDiff = unitStats.UnitLevel - hero.UnitStats.UnitLevel;
					if(levelDiff >= AchievementHelper.HardMonsterDifficultyLevelDiff) {
						AchievementHelper.ReportProgress(AchievementHelper.HigherMonster,1);
					}
				}

				if(unitStats.MonsterName == "bat") {
					if(hero != null && hero.UnitStats.HeroClass == HeroClass.Magic && MainEngine.Equipments.IsEquipped(143)) {
						AchievementHelper.ReportProgress(AchievementHelper.BatBatBoy,1);
					}
					if(lastAttack == AttackFaction.Traps && lastAttacker != null) {
						ServiceTrap trap = lastAttacker.GetComponent<ServiceTrap>();
						SystemBatAI batAI = attackableData.GetComponent<SystemBatAI>();
						if(trap.trapType == TrapType.Fire && batAI.IsAngry) {
							AchievementHelper.ReportProgress(AchievementHelper.BatOutOfHell,1);
						}
					}
				}
			}
			if(animationData != null) {
				animationData.UnitBoneAnimation.Stop();
				animationData.UnitBoneAnimation.Play(animationData.DeathAnimationName);
				
				// The animation is moved to the unit's parent so it keeps playing after the unit's
				// GameObject is deactivated, and it is pushed 0.1 along z.
				animationData.BoneAnimationTransform.parent = LocalTransform.parent;
				animationData.BoneAnimationTransform.position += new Vector3(0f, 0f, 0.1f);
			}
			LocalGameObject.SetActive(false);
			attackableData.enabled = false;

			if(monsterAudio != null) {
				// Stops all sounds on this object before the death sound.
				AkSoundEngine.StopAll(LocalGameObject);
				if(!string.IsNullOrEmpty(monsterAudio.OnDieEvent)) {
					AkSoundEngine.PostEvent (monsterAudio.OnDieEvent, gameObject);
				}
			}
			if (attackableData.Faction == AttackFaction.Monsters) {

				// Drop Loot
				if(this.HasComponent<TreasureDropData>()) {
					GetComponent<TreasureDropData>().DropLoot();
				}
				MainEngine.PlayerProgress.ExpeditionState.monstersKilled++;
			}
			if(attackableData.Faction == AttackFaction.Allies) {
				// Ally deaths are attributed by the faction of the last attacker; other factions
				// report nothing.
				if(lastAttack == AttackFaction.Bomb) {
					AchievementHelper.ReportProgress(AchievementHelper.Pinata,1);
				} else if(lastAttack == AttackFaction.Traps) {
					AchievementHelper.ReportProgress(AchievementHelper.TrapDeath,1);
				} else if(lastAttack == AttackFaction.Monsters) {
					AchievementHelper.ReportProgress(AchievementHelper.MonsterDeath,1);
				}
			}
		}
	}
	
	private void OnLevelStateChanged(LevelStateData data) {
		switch(data.LevelState) {
		case LevelState.LevelCompleted:
		case LevelState.LevelFailed:
		case LevelState.ExpeditionOver:
			// Stops a running protection sound at level end, unless it was already stopped.
			if(unitStats.IsInvulnerable && !stoppedInvulnerabilitySound) {
				AkSoundEngine.PostEvent("Stop_Protection", gameObject);
				stoppedInvulnerabilitySound = true;
			}
			break;
		}
	}
	
	protected void OnAddAttackModifier(AttackDescription description) {
	}
}
