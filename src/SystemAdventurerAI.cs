/*
 * Drives a party adventurer from touch input to movement, interaction and attack. A touch handed
 * to OnTouchBegan is stored in the intent data, and Update re-picks that touch's target each
 * frame. FixedUpdate first turns the intent into a state change between Idle, Moving and
 * Interactating, then applies that state through pathfinding, the current AdventurerInteraction or
 * stopping. Units in Follow state skip both the state work and attacking. Changes of leadership
 * toggle visibility, input, collisions, camera focus and audio, and the death of a leader with no
 * successor fails the level.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AdventurerStateData))]
[RequireComponent(typeof(ServiceUnitAttack))]
[RequireComponent(typeof(ServiceAdventurerPartyMember))]
[RequireComponent(typeof(MovementData))]
[RequireComponent(typeof(UnitStatsData))]
[RequireComponent(typeof(AdventurerIntentData))]
[RequireComponent(typeof(InputData))]
public class SystemAdventurerAI : BaseSystem
{
    /// <summary>
    /// Every AdventurerInteraction on this object, in GetComponents order. Target picking and
    /// interaction choice both use the first that accepts.
    /// </summary>
    private AdventurerInteraction[] interactions;
    private AdventurerIntentData intent;
    private AdventurerStateData state;
    private UnitStatsData stats;
    private MovementData movement;
    private InputData inputData;
    private ServiceAdventurerPartyMember partyMember;
    private ServiceUnitAttack unitAttack;
    private AkListener audioListener;
    private AkGameObjectTracker audioObjectTracker;
    private AdventurerAudioData audioData;
    private UnitDefenseData defenseData;
    private UnitAnimationData unitAnimation;
    private LevelStateData levelState;

    /// <summary>
    /// Radius searched around the touch's game position for interactables.
    /// </summary>
    [SerializeField]
    protected float interactibleSearchRange;

    /// <summary>
    /// Set true when the level is completed and false on any other level state. While true it
    /// blocks both touch claiming and per-frame target picking.
    /// </summary>
    private bool disableInput;

    public AdventurerIntentData Intent
    {
        get { return intent; }
    }

    protected override void Awake()
    {
        base.Awake();

        interactions = GetComponents<AdventurerInteraction>();
        intent = GetComponent<AdventurerIntentData>();
        state = GetComponent<AdventurerStateData>();
        stats = GetComponent<UnitStatsData>();
        movement = GetComponent<MovementData>();
        partyMember = GetComponent<ServiceAdventurerPartyMember>();
        unitAttack = GetComponent<ServiceUnitAttack>();
        unitAnimation = GetComponent<UnitAnimationData>();

        inputData = GetComponent<InputData>();

        audioListener = GetComponent<AkListener>();
        audioObjectTracker = GetComponent<AkGameObjectTracker>();
        audioData = GetComponent<AdventurerAudioData>();

        defenseData = GetComponent<UnitDefenseData>();

        // Fetched in Awake, so GameScene.Instance must already exist when this component wakes.
        levelState = GameScene.Instance.FindLevelStateData();

        disableInput = false;
    }

    protected override void Start()
    {
        base.Start();

        // Every adventurer starts in Follow with an idle intent. Follow is skipped by both the
        // state step and attacking in FixedUpdate.
        intent.SetIdleIntent();
        state.State = AdventurerState.Follow;

        GameScene.Instance.AdventurerParty.AddMember(partyMember);

        // Requests leadership only when the member data is flagged StartAsLeader.
        if (partyMember.MemberData.StartAsLeader)
        {
            partyMember.RequestLeaderState();
        }
    }

    /// <summary>
    /// Each subscription made here is undone one for one in UnregisterDataEvents.
    /// </summary>
    protected override void RegisterDataEvents()
    {
        inputData.OnTouchBegan += OnTouchBegan;
        levelState.OnLevelStateChanged += OnLevelStateChanged;
        state.OnStateChanged += OnAdventurerStateChanged;
        stats.OnHealthChanged += OnAdventurerHealthChanged;
        unitAnimation.UnitBoneAnimation.RegisterUserTriggerDelegate(OnAnimationTrigger);
    }

    protected override void UnregisterDataEvents()
    {
        inputData.OnTouchBegan -= OnTouchBegan;
        levelState.OnLevelStateChanged -= OnLevelStateChanged;
        state.OnStateChanged -= OnAdventurerStateChanged;
        stats.OnHealthChanged -= OnAdventurerHealthChanged;
        unitAnimation.UnitBoneAnimation.UnregisterUserTriggerDelegate(OnAnimationTrigger);
    }

    /// <summary>
    /// Plays a step sound only for animation triggers tagged "sfxStep", and only when this unit has
    /// a non-empty step event.
    /// </summary>
    private void OnAnimationTrigger(SmoothMoves.UserTriggerEvent triggerEvent)
    {
        if (triggerEvent.tag == "sfxStep" && audioData != null && !string.IsNullOrEmpty(audioData.OnStepEvent))
        {
            AkSoundEngine.PostEvent(audioData.OnStepEvent, gameObject);
        }
    }

    /// <summary>
    /// A leader becomes visible, attackable, touchable, collidable, the camera's focus target and
    /// the active audio listener. A follower gets the reverse and also loses its held touch and its
    /// velocity. Only a follower with health above 0 has its animation stopped and hidden, so a
    /// dead follower keeps its renderer.
    /// </summary>
    protected void OnAdventurerStateChanged(AdventurerStateData data)
    {
        if (data.IsLeader)
        {
            if (HasAnimations())
            {
                unitAnimation.UnitBoneAnimation.renderer.enabled = true;
            }
            if (defenseData != null && defenseData.StatusBar != null)
            {
                defenseData.StatusBar.IsVisible = true;
            }

            GetComponent<AttackableData>().enabled = true;

            inputData.enabled = true;
            movement.AllowCollisions = true;

            // update the camera
            Camera gameCamera = LocalScene.FindGameCamera();
            // The camera follows whichever adventurer became leader. A missing camera or a missing
            // CameraFocusData is skipped.
            if (gameCamera != null)
            {
                CameraFocusData cameraData = gameCamera.GetComponent<CameraFocusData>();
                if (cameraData != null)
                {
                    cameraData.Target = this.transform;
                }
            }

            this.transform.localScale = Vector3.one;

            if (audioListener != null)
            {
                audioListener.enabled = true;
            }
            if (audioObjectTracker != null)
            {
                audioObjectTracker.enabled = true;
            }
        }
        else
        {
            GetComponent<AttackableData>().enabled = false;

            if (defenseData != null && defenseData.StatusBar != null)
            {
                defenseData.StatusBar.IsVisible = false;
            }

            // -1 means no touch is held, so Update stops picking targets for this unit.
            intent.ActiveTouchId = -1;
            inputData.enabled = false;
            movement.AllowCollisions = false;
            movement.Velocity = Vector2.zero;
            if (HasAnimations() && stats.Health > 0)
            {
                // Clearing the name makes the next UpdateAnimations call crossfade again instead
                // of assuming the old clip is still playing.
                unitAnimation.ActiveAnimationName = string.Empty;
                unitAnimation.UnitBoneAnimation.Stop();
                unitAnimation.UnitBoneAnimation.renderer.enabled = false;
            }

            if (audioListener != null)
            {
                audioListener.enabled = false;
            }
            if (audioObjectTracker != null)
            {
                audioObjectTracker.enabled = false;
            }
        }
    }

    /// <summary>
    /// Health at or below 0 logs a HeroDied analytics event with the hero class, escape flag, level
    /// index and expedition count. Level failure needs both conditions below: PickNextLeader runs
    /// only for a leader, and its false result drops the torch and fails the level. A follower's
    /// death never fails the level here.
    /// </summary>
    protected void OnAdventurerHealthChanged(UnitStatsData data, float previousHealth)
    {
        if (data.Health <= 0)
        {
            GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.HeroDied, false, new string[] { "Hero Class", gameObject.GetComponent<UnitStatsData>().HeroClass.ToString(),
             "Escape Triggered?",GameScene.Instance.FindLevelStateData().EscapeWasTriggered.ToString(),
             "Level Index", MainEngine.PlayerProgress.ExpeditionState.ReadableLevelIndex, "Expedition Count", MainEngine.PlayerProgress.CompletionState.ReadableExpeditionCount});
            
            if (partyMember.IsLeader && !partyMember.PickNextLeader())
            {
                partyMember.MemberData.DropTorch();
                levelState.LevelState = LevelState.LevelFailed;
            }
        }
    }

    protected void OnLevelStateChanged(LevelStateData levelState)
    {
        if (levelState.LevelState == LevelState.LevelCompleted)
        {
            disableInput = true;
            intent.SetIdleIntent();
        }
        else
        {
            disableInput = false;
        }
    }

    /// <summary>
    /// While input is blocked the touch is ignored and consumed is left as it was.
    /// </summary>
    protected void OnTouchBegan(InputData data, int touchId, ref bool consumed)
    {
        if (disableInput)
        {
            return;
        }

        intent.ActiveTouchId = touchId;
        consumed = true;
    }

	/// <summary>
	/// While the touch is held, the target is re-picked every frame. The first nearby interactable
	/// some interaction accepts wins; otherwise the touch point becomes a move target. Nothing is
	/// picked while input is blocked.
	/// </summary>
	protected void Update()
    {
        // -1 means no touch is held.
        if(!disableInput && intent.ActiveTouchId != -1)
        {
            TouchData touchData = inputData.GetTouchData(intent.ActiveTouchId);
            if (touchData.Phase == TouchPhase.Began || touchData.Phase == TouchPhase.Moved ||
                touchData.Phase == TouchPhase.Stationary)
            {
                Vector2 gamePosition = inputData.ConvertScreenToGame(touchData.Position);
                List<InteractableData> interactibles = GameScene.Instance.FindInteractablesNear(gamePosition, interactibleSearchRange);
                // Takes the first interactable, in the order FindInteractablesNear returns them,
                // that any of this unit's interactions accepts.
                InteractableData interactableData = interactibles.Where(interactable =>CanInteractWith(interactable)).FirstOrDefault();
                // Cleared on every held frame and set true only on release below. FixedUpdate
                // therefore shows the interact selector while the finger is down, and only starts
                // the interaction after it lifts.
                intent.ConfirmAction = false;
                if (interactableData != null)
                {
                    intent.SetInteractableIntent(interactableData);
                }
                else
                {
                    intent.SetMoveIntent(gamePosition);
                }
            }
            else if (touchData.Phase == TouchPhase.Ended || touchData.Phase == TouchPhase.Canceled)
            {
                // Releasing stops the re-picking. The last intent stays, now confirmed.
                intent.ActiveTouchId = -1;
                intent.ConfirmAction = true;
            }
        }
    }

    protected bool HasAnimations()
    {
        return unitAnimation != null;
    }

    protected void UpdateAnimations()
    {
        // A speed within 0.1 of zero counts as standing still. CrossFade is issued only when the
        // clip name changes, so the same clip is not restarted every step.
        if (Vector2Ext.IsNear(movement.Velocity, Vector2.zero, 0.1f))
        {
            if (unitAnimation.ActiveAnimationName != unitAnimation.IdleAnimationName)
            {
                unitAnimation.ActiveAnimationName = unitAnimation.IdleAnimationName;
                unitAnimation.UnitBoneAnimation.CrossFade(unitAnimation.IdleAnimationName);
            }
        }
        else // we are moving
        {
            if (unitAnimation.ActiveAnimationName != unitAnimation.WalkAnimationName)
            {
                unitAnimation.ActiveAnimationName = unitAnimation.WalkAnimationName;
                unitAnimation.UnitBoneAnimation.CrossFade(unitAnimation.WalkAnimationName);
            }
        }
        // Faces an enabled attack target if there is one, otherwise faces along the movement
        // direction.
        if ((unitAttack.AttackTarget != null) && unitAttack.AttackTarget.enabled)
        {
            unitAnimation.SetFacingToTarget(unitAttack.AttackTarget.LocalTransform.GetPosition2D());
        }
        else
        {
            unitAnimation.SetFacingFromMovement(movement.Velocity);
        }
    }

    /// <summary>
    /// Order per fixed step is: animation, mana regeneration, then intent to state, then state to
    /// action, and finally attack.
    /// </summary>
    protected void FixedUpdate()
    {
        if (HasAnimations())
        {
            UpdateAnimations();
        }

        // Mana regen
        if (stats.MaxMana != 0)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step. With ManaRegen 2 and a
            // 0.02 step, mana grows by 0.04 per step, capped at MaxMana. A MaxMana of 0 skips
            // regeneration.
            stats.Mana = Mathf.Min(stats.MaxMana, stats.Mana + stats.ManaRegen * Time.deltaTime);
        }

        // update intent
        switch (intent.Intent)
        {
            // Idle intent ends movement or asks the current interaction to stop. If
            // StopInteraction returns false, the state and interaction stay and the request
            // repeats next step.
            case AdventurerIntent.Idle:
                if (state.State == AdventurerState.Moving)
                {
                    state.State = AdventurerState.Idle;
                }
                else if (state.State == AdventurerState.Interactating)
                {
                    if (state.CurrentInteraction.StopInteraction())
                    {
                        state.CurrentInteraction = null;
                        state.State = AdventurerState.Idle;
                    }
                }
                break;

            case AdventurerIntent.Interact:
                // Shown for one fixed step each step, so the selector stays up for as long as the
                // intent remains Interact.
                intent.Interactable.SelectorData.ShowFor(Time.fixedDeltaTime);
                if (intent.ConfirmAction == false)
                {
                    break;
                }
                // Already interacting with this target, so nothing is restarted. An interaction left
                // over from a time as follower is restarted below.
                if (state.State == AdventurerState.Interactating && state.CurrentInteraction != null && state.CurrentInteraction.InteractableTarget == intent.Interactable)
                {
                    break;
                }
                // If no interaction accepts the target, the unit falls back to walking to the
                // target's position.
                var interaction = GetInteractionsFor(intent.Interactable).FirstOrDefault();
                if (interaction == null)
                {
                    Debug.Log("Unexpected case");
                    intent.SetMoveIntent(intent.Interactable.transform.position);
                    break;
                }
                else
                {
                    // A running interaction must agree to stop first. If it refuses, nothing
                    // starts this step, but the confirmed Interact intent remains and the switch
                    // is retried next step.
                    if (state.CurrentInteraction != null)
                    {
                        if (state.CurrentInteraction.StopInteraction())
                        {
                            state.CurrentInteraction = null;
                        }
                    }

                    if (state.CurrentInteraction == null)
                    {
                        state.CurrentInteraction = interaction;
                        state.CurrentInteraction.StartInteraction(intent.Interactable);
                        state.State = AdventurerState.Interactating;
                    }
                }
                break;

            case AdventurerIntent.Move:
                // The move marker is moved to the target and kept visible one step at a time.
                intent.MoveSelectorData.SetSelectorPosition(intent.Position);
                intent.MoveSelectorData.ShowFor(Time.fixedDeltaTime);
                // Leaving Interactating for Moving waits until the interaction agrees to stop.
                if (state.State == AdventurerState.Idle)
                {
                    state.State = AdventurerState.Moving;
                }
                else if (state.State == AdventurerState.Interactating)
                {
                    if (state.CurrentInteraction.StopInteraction())
                    {
                        state.CurrentInteraction = null;
                        state.State = AdventurerState.Moving;
                    }
                }
                break;
        }

        // apply state
        switch (state.State)
        {
            // Follow: this system leaves movement to other code.
            case AdventurerState.Follow:
                break;

            case AdventurerState.Moving:
                // Arrival within 0.1 units stops movement, returns the unit to idle and posts the
                // stop-steps sound. transform.position is compared as a Vector2, so z is ignored.
                if (Vector2Ext.IsNear(intent.Position, transform.position, 0.1f))
                {
                    intent.SetIdleIntent();
                    state.State = AdventurerState.Idle;
                    movement.StopMoving();
                    AkSoundEngine.PostEvent("Stop_Main_Character_Steps_Seq", this.gameObject);
                }
                else
                {
                    // Called again each fixed step, so a target changed by Update is used on the
                    // next step.
                    movement.Pathfind(intent.Position);
                }
                break;

            case AdventurerState.Idle:
                movement.StopMoving();
                break;

            case AdventurerState.Interactating:
                // The interaction is advanced first; once it reports inactive, the unit returns to
                // idle with no interaction.
                state.CurrentInteraction.UpdateInteraction();
                if (state.CurrentInteraction.IsInteractionActive == false)
                {
                    intent.SetIdleIntent();
                    state.CurrentInteraction = null;
                    state.State = AdventurerState.Idle;
                }
                break;
        }

        // Units in Follow never attack here. Every other state approaches and attacks any current
        // target.
        if (state.State != AdventurerState.Follow && unitAttack.HasTarget)
        {
            unitAttack.GetCloserToTarget(false);
            unitAttack.AttackWhenReady();
        }
    }

    /// <summary>
    /// True as soon as any interaction accepts the target; false when there are no interactions.
    /// </summary>
    public bool CanInteractWith(InteractableData data)
    {
        foreach (AdventurerInteraction iter in interactions)
        {
            if (iter.CanInteractWith(data))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Accepting interactions in component order. The result may be empty.
    /// </summary>
    public AdventurerInteraction[] GetInteractionsFor(InteractableData data)
    {
        return interactions.Where((AdventurerInteraction interaction) => interaction.CanInteractWith(data)).ToArray();
    }

    public void OnSceneActivated()
    {
        // because it's the same game object that's being moved from scene to scene, this code
        // is needed to make sure the animation is properly set
        if (stats.Health > 0)
        {
            // Play starts the clip immediately rather than crossfading. The idle branch leaves
            // ActiveAnimationName as it was, and units with health 0 or below are not touched.
            if (!Vector2Ext.IsNear(movement.Velocity, Vector2.zero, 0.1f))
            {
                unitAnimation.ActiveAnimationName = unitAnimation.WalkAnimationName;
                unitAnimation.UnitBoneAnimation.Play(unitAnimation.WalkAnimationName);
            }
            else
            {
                unitAnimation.UnitBoneAnimation.Play(unitAnimation.IdleAnimationName);
            }
        }
    }
}
