/*
 * Drives a trap's visuals, sound, damage and attack sequences from its armed and powered flags,
 * plus an in-range flag for its particles, all held on the trap's activation data. Awake gathers
 * optional components from the same object, any of which may be absent. Start collects the
 * sequences of the type-specific components and replays the saved flags. SetArmState and
 * SetPoweredState store their flag, then start effects, animation, damage, sound and sequences
 * only when the trap is both armed and powered, and stop them when either flag is cleared.
 * OnEffectRangeToggled only plays or stops particles. AttackRange spawns one projectile for
 * projectile traps.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServiceTrap : BaseComponent
{
    public TrapType trapType;
    public string disarmedSpriteName;
    public string armedSpriteName;

    /// <summary>
    /// Sprite ids are resolved from the names in Start and stay 0 when there is no animated sprite.
    /// The disarm id is shown after disarming, and the armed id after losing power.
    /// </summary>
    private int disarmSpriteId;
    private int armedSpriteId;
    private tk2dAnimatedSprite trapSprite;

    /// <summary>
    /// May be null. The setters then treat the trap as powered, armed and within effect range.
    /// </summary>
    private TrapActivationData trapState;
    private TrapStatsData trapDamageData;
    /// <summary>
    /// Particle systems that play only while the trap is armed, powered and in effect range.
    /// </summary>
    private ParticleSystem[] activationEffects;
    private TrapAudioData audioData;

    private ProjectileTrapData projectileTrapData;
    private SawbladeTrackTrapData sawbladeTrackTrapData;
    private SpinningTrapData spinningTrapData;
    private FireTrapData fireTrapData;

    /// <summary>
    /// Each event passes this trap. Powered fires on every power-on and Armed only when arming a
    /// powered trap. Disarmed and Unpowered fire on every call that clears their flag.
    /// </summary>
    public event TrapActivationChanged OnTrapPowered;
    public event TrapActivationChanged OnTrapUnpowered;
    public event TrapActivationChanged OnTrapArmed;
    public event TrapActivationChanged OnTrapDisarmed;

    /// <summary>
    /// Filled in Start in the order sawblade, spinning, fire, projectile, with one entry for each
    /// type present.
    /// </summary>
    public List<Sequence> Sequences { get; protected set; }

    public Vector2 DisarmPosition
    {
        get
        {
            // Zero vector when there is no activation data.
            return trapState != null ? trapState.disarmPosition.GetPosition2D() : Vector2.zero;
        }
    }

    public TrapActivationData TrapState
    {
        get { return trapState; }
    }

    public TrapStatsData TrapData
    {
        get { return trapDamageData; }
    }

    private void Awake()
    {
        Sequences = new List<Sequence>();

        trapSprite = GetComponent<tk2dAnimatedSprite>();

        trapState = GetComponent<TrapActivationData>();
        trapDamageData = GetComponent<TrapStatsData>();

        // GetComponentsInChildren also includes the particle systems on this object itself.
        activationEffects = GetComponentsInChildren<ParticleSystem>();

        audioData = GetComponent<TrapAudioData>();

        projectileTrapData = GetComponent<ProjectileTrapData>();
        sawbladeTrackTrapData = GetComponent<SawbladeTrackTrapData>();
        spinningTrapData = GetComponent<SpinningTrapData>();
        fireTrapData = GetComponent<FireTrapData>();
    }

    private void Start()
    {
        if (sawbladeTrackTrapData != null)
        {
            Sequences.Add(sawbladeTrackTrapData.Sequence);
        }

        if (spinningTrapData != null)
        {
            Sequences.Add(spinningTrapData.Sequence);
        }

        if (fireTrapData != null)
        {
            Sequences.Add(fireTrapData.Sequence);
        }

        if (projectileTrapData != null)
        {
            Sequences.Add(projectileTrapData.Sequence);
        }

        if (trapSprite != null)
        {
            disarmSpriteId = trapSprite.GetSpriteIdByName(disarmedSpriteName);
            armedSpriteId = trapSprite.GetSpriteIdByName(armedSpriteName);
        }

        if (trapState != null)
        {
            // Saved flags are replayed through the setters so visuals, damage and sound match
            // them, arm first. A trap that starts disarmed also raises OnTrapDisarmed and logs
            // TrapDisarmed here. An armed and powered trap is fully started by the arm setter alone.
            SetArmState(trapState.isArmed);
            // An armed but unpowered trap gets nothing from the arm call and is then stopped by
            // the power-off call, which shows the armed sprite. A disarmed but powered trap only
            // raises OnTrapPowered here, because the rest of power-on needs the arm flag.
            if (!trapState.isArmed || !trapState.isPowered)
            {
                SetPoweredState(trapState.isPowered);
            }
        }
    }

    /// <summary>
    /// Stops every sound posted on this object, but only when it has audio data.
    /// </summary>
    protected void OnDestroy()
    {
        if (audioData != null)
        {
            AkSoundEngine.StopAll(LocalGameObject);
        }
    }

    /// <summary>
    /// Expects activation data to exist, since trapState is read without a null check. Entering
    /// range plays the particles only for an armed and powered trap. Leaving range stops them in
    /// any state.
    /// </summary>
    public void OnEffectRangeToggled()
    {
        if (trapState.inEffectRange)
        {
            if (trapState.isArmed && trapState.isPowered)
            {
                if (activationEffects != null && activationEffects.Length > 0)
                {
                    for (int i = 0; i < activationEffects.Length; i++)
                    {
                        if (activationEffects[i] != null)
                        {
                            activationEffects[i].Play();
                        }
                    }
                }
            }
        }
        else
        {
            if (activationEffects != null && activationEffects.Length > 0)
            {
                for (int i = 0; i < activationEffects.Length; i++)
                {
                    if (activationEffects[i] != null)
                    {
                        activationEffects[i].Stop();
                    }
                }
            }
        }
    }

    public void SetArmState(bool armState)
    {
        if (trapState != null)
        {
            // The flag is stored before the checks and events, so event handlers and the checks
            // below read the new value.
            trapState.isArmed = armState;
        }

        if (armState)
        {
            // Arming an unpowered trap only records the flag. A later power-on completes the
            // start.
            if (trapState == null || trapState.isPowered)
            {
                if (OnTrapArmed != null)
                {
                    OnTrapArmed(this);
                }

                if (trapSprite != null)
                {
                    trapSprite.Play();
                }

                if (trapState == null || trapState.inEffectRange)
                {
                    if (activationEffects != null && activationEffects.Length > 0)
                    {
                        for (int i = 0; i < activationEffects.Length; i++)
                        {
                            if (activationEffects[i] != null)
                            {
                                activationEffects[i].Play();
                            }
                        }
                    }
                }

                if (trapDamageData != null)
                {
                    trapDamageData.shouldDoDamage = true;
                }

                if (audioData != null && !string.IsNullOrEmpty(audioData.OnActivatedEvent))
                {
                    AkSoundEngine.PostEvent(audioData.OnActivatedEvent, gameObject);
                }

                if (projectileTrapData != null)
                {
                    projectileTrapData.StartSequence();
                }

                if (sawbladeTrackTrapData != null)
                {
                    sawbladeTrackTrapData.StartSequence();
                }

                if (spinningTrapData != null)
                {
                    spinningTrapData.StartSequence();
                }

                if (fireTrapData != null)
                {
                    fireTrapData.StartSequence();
                }
            }
        }
        else
        {
            if (OnTrapDisarmed != null)
            {
                OnTrapDisarmed(this);
            }

            // Needs the scene instance and its level stats data. The stat is logged on every
            // disarm call.
            GameScene.Instance.FindLevelStatsData().LogEvent(GameplayEventInt.TrapDisarmed);

            if (activationEffects != null && activationEffects.Length > 0)
            {
                for (int i = 0; i < activationEffects.Length; i++)
                {
                    if (activationEffects[i] != null)
                    {
                        activationEffects[i].Stop();
                    }
                }
            }

            if (trapSprite != null)
            {
                trapSprite.Stop();
                // The animation is halted first, and then the disarmed frame is shown.
                trapSprite.spriteId = disarmSpriteId;
            }

            if (trapDamageData != null)
            {
                trapDamageData.shouldDoDamage = false;
            }

            if (sawbladeTrackTrapData != null)
            {
                sawbladeTrackTrapData.StopSequence();
            }

            if (spinningTrapData != null)
            {
                spinningTrapData.StopSequence();
            }

            if (fireTrapData != null)
            {
                fireTrapData.StopSequence();
            }

            if (projectileTrapData != null)
            {
                projectileTrapData.StopSequence();
            }
            
            if (audioData != null)
            {
                // A powered trap posts the stop event, while an unpowered one posts the disarm
                // sound instead.
                if (trapState == null || trapState.isPowered)
                {
                    if (!string.IsNullOrEmpty(audioData.OnStopEvent))
                    {
                        AkSoundEngine.PostEvent(audioData.OnStopEvent, gameObject);
                    }
                }
                else // unpowered and disabled
                {
                    if (!string.IsNullOrEmpty(audioData.OnDisarm))
                    {
                        AkSoundEngine.PostEvent(audioData.OnDisarm, gameObject);
                    }
                }
            }
        }
    }

    public void SetPoweredState(bool powerState)
    {
        if (trapState != null)
        {
            trapState.isPowered = powerState;
        }

        // Power-on always raises OnTrapPowered, but effects, sound, animation, sequences and
        // damage start only when the trap is armed.
        if (powerState)
        {
            if (OnTrapPowered != null)
            {
                OnTrapPowered(this);
            }

            if (trapState == null || trapState.isArmed)
            {
                if (trapState == null || trapState.inEffectRange)
                {
                    if (activationEffects != null && activationEffects.Length > 0)
                    {
                        for (int i = 0; i < activationEffects.Length; i++)
                        {
                            if (activationEffects[i] != null)
                            {
                                activationEffects[i].Play();
                            }
                        }
                    }
                }

                if (audioData != null && !string.IsNullOrEmpty(audioData.OnActivatedEvent))
                {
                    AkSoundEngine.PostEvent(audioData.OnActivatedEvent, gameObject);
                }

                if (trapSprite != null)
                {
                    trapSprite.Play();
                }

                if (projectileTrapData != null)
                {
                    projectileTrapData.StartSequence();
                }

                if (sawbladeTrackTrapData != null)
                {
                    sawbladeTrackTrapData.StartSequence();
                }

                if (spinningTrapData != null)
                {
                    spinningTrapData.StartSequence();
                }

                if (fireTrapData != null)
                {
                    fireTrapData.StartSequence();
                }

                if (trapDamageData != null)
                {
                    trapDamageData.shouldDoDamage = true;
                }
            }
        }
        else
        {
            // Power-off stops everything whether or not the trap is armed, and leaves the sprite
            // on the armed frame rather than the disarmed one.
            if (OnTrapUnpowered != null)
            {
                OnTrapUnpowered(this);
            }

            if (activationEffects != null && activationEffects.Length > 0)
            {
                for (int i = 0; i < activationEffects.Length; i++)
                {
                    if (activationEffects[i] != null)
                    {
                        activationEffects[i].Stop();
                    }
                }
            }

            // Unlike disarming, power-off always posts the stop event whenever one is named.
            if (audioData != null && !string.IsNullOrEmpty(audioData.OnStopEvent))
            {
                AkSoundEngine.PostEvent(audioData.OnStopEvent, gameObject);
            }

            if (trapSprite != null)
            {
                trapSprite.Stop();
                trapSprite.spriteId = armedSpriteId;
            }

            if (sawbladeTrackTrapData != null)
            {
                sawbladeTrackTrapData.StopSequence();
            }

            if (spinningTrapData != null)
            {
                spinningTrapData.StopSequence();
            }

            if (fireTrapData != null)
            {
                fireTrapData.StopSequence();
            }

            if (projectileTrapData != null)
            {
                projectileTrapData.StopSequence();
            }

            if (trapDamageData != null)
            {
                trapDamageData.shouldDoDamage = false;
            }
            
        }
    }

    public void AttackRange()
    {
        // Needs projectile trap data and stats data, which are both used without null checks. Only
        // a missing prefab is reported.
        if (projectileTrapData.projectilePrefab == null)
        {
            Debug.LogWarning("Unit cannot attack, missing projectile");
            return;
        }

        ProjectileData projectileObject = Instantiate(projectileTrapData.projectilePrefab) as ProjectileData;
        // The projectile is parented to the scene found from this trap's transform, not to the
        // trap itself.
        projectileObject.transform.parent = transform.FindParentScene().transform;
        // The attack is fired in the trap's projectile direction with the stats damage value,
        // under the trap faction, and is credited to this game object.
        projectileObject.AttackDescription = new AttackDescription(projectileTrapData.Direction,
                                                                                trapDamageData.damageValue,
                                                                                AttackFaction.Traps,
                                                                                gameObject);


        projectileObject.AttackDescription.IsPercentageBased = true;
        projectileObject.AttackDescription.CanBeBlocked = true;

        // Travel range comes from the trap data. The projectile starts one Direction vector away
        // from the trap and 0.25 lower in depth than its value after parenting.
        projectileObject.MovementRange = projectileTrapData.Range;
        projectileObject.transform.SetPosition2D((Vector2)transform.position + projectileTrapData.Direction);
        projectileObject.transform.SetDepth(projectileObject.transform.GetDepth() - 0.25f);
    }
}
