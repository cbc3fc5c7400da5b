using UnityEngine;

/// <summary>
/// Controls services and logic for any instance of an Adventurer group member.
/// </summary>
[RequireComponent(typeof(AdventurerStateData))]
[RequireComponent(typeof(AdventurerPartyMemberData))]
[RequireComponent(typeof(MovementData))]
[RequireComponent(typeof(UnitStatsData))]
[RequireComponent(typeof(UnitDefenseData))]
public class ServiceAdventurerPartyMember : BaseComponent
{
	protected AdventurerPartyMemberData partyMember;
	protected AdventurerStateData state;
    protected MovementData movement;
    protected AdventurerIntentData intent;
    protected UnitStatsData unitStats;
    protected UnitDefenseData unitDefense;
    protected UnitAnimationData animationData;
    protected ServiceUnitAttack attackService;

    protected void Awake()
	{
		partyMember = GetComponent<AdventurerPartyMemberData>();
		state = GetComponent<AdventurerStateData>();
		movement = GetComponent<MovementData>();
		unitStats = GetComponent<UnitStatsData>();
		unitDefense = GetComponent<UnitDefenseData>();
        // intent, animationData and attackService are not required components and may be null.
        // SwapStateWithLeader checks intent for this.
        intent = GetComponent<AdventurerIntentData>();
        animationData = GetComponent<UnitAnimationData>();
        attackService = GetComponent<ServiceUnitAttack>();
	}

	protected void Start()
	{

	}

    public ServiceUnitAttack AttackService
    {
        get { return attackService; }
    }

    public UnitAnimationData AnimationData
    {
        get { return animationData; }
    }

	public AdventurerPartyMemberData MemberData
	{
		get { return partyMember; }
	}

    public MovementData Movement
    {
        get { return movement; }
    }

    public UnitStatsData UnitStats
    {
        get { return unitStats; }
    }

    public UnitDefenseData UnitDefense
    {
        get { return unitDefense; }
    }

	// Returns true if this group member is the current leader
	public bool IsLeader
	{
		get { return state.IsLeader; }
	}

	// Sometimes it's useful to know who is the leader, if there is one, even if we might not be the leader
	public ServiceAdventurerPartyMember Leader
	{
		get { return partyMember.Party.Leader; }
	}

	// Use this when pairing up the party to know who is not the leader
	public ServiceAdventurerPartyMember OtherFollower
	{
		get
		{
			// Returns the first member that is neither this one nor the leader, or null if there
			// is none. With three members and this one following, that is the remaining follower.
			foreach (ServiceAdventurerPartyMember member in partyMember.Party.PartyMembers)
			{
				if (member != this && member != partyMember.Party.Leader)
				{
					return member;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Picks the next best leader candidate, either the second hero on the group, or the third one.
	/// This is necessary when attempting to request a leader state when it's possible
	/// </summary>
	public bool PickNextLeader()
	{
		// Skips null and dead members and returns false when nobody qualifies. It returns true
		// once RequestLeaderState is called, even if that call refuses.
		foreach (ServiceAdventurerPartyMember member in partyMember.Party.PartyMembers)
		{
            // Pick the first hero that is not the leader and has more than 0 HP (ie alive)
			if (member != Leader && member != null && member.UnitStats.Health > 0f)
			{
				member.RequestLeaderState();
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Checks if this instance is valid to request a leader state.
	/// </summary>
	public bool CanRequestLeaderState
	{
		// The current state must be interruptible.
		get { return state.CanBeInterrupted && partyMember.Party.Leader != state; }
	}

	/// <summary>
	/// Requests the leader state. If there is already a leader, depose him.
	/// </summary>
	public bool RequestLeaderState()
	{
		if (!CanRequestLeaderState)
		{
			return false;
		}

		ServiceAdventurerPartyMember leader = partyMember.Party.Leader;

		if (leader == this)
		{
			return true;
		}

		// The swap runs first, so this member takes the leader's position, torch and intent. The
		// old leader then drops to Follow. With no leader, this member only needs a torch.
		if (leader != null)
		{
			SwapStateWithLeader(leader);
			leader.state.State = AdventurerState.Follow;
		}
		else
		{
			partyMember.EnsureHasTorch();
		}

		GameScene.Instance.FindLevelStatsData().LogEvent(GameplayEventInt.LeaderChanged);
		// Becomes Idle after the swap, and the change is logged to the level stats.
		state.State = AdventurerState.Idle;
		return true;
	}

	protected void SwapStateWithLeader(ServiceAdventurerPartyMember leader)
	{
        // Moves onto the old leader's spot. The old leader is not moved here.
        Vector2 swapPosition = leader.transform.position;
		transform.SetPosition2D(swapPosition);

        partyMember.TakeTorchFrom(leader.partyMember);
        
        if (intent != null)
        {
            if (leader.intent != null)
            {
                intent.SetIntent(leader.intent);
                // The active touch id moves across and the old leader's is set to -1, so only one
                // member holds it.
                intent.ActiveTouchId = leader.intent.ActiveTouchId;

                leader.intent.ActiveTouchId = -1;
                leader.intent.SetIdleIntent();
            }
            else
            {
                intent.SetIdleIntent();
            }
        }

        // these effects are more expensive to keeep playing than just clearing and resuming.
        if( leader.UnitDefense.HealEffect.isPlaying )
        {
            leader.UnitDefense.HealEffect.Stop();
            leader.UnitDefense.HealEffect.Clear();
        }
        if( leader.UnitDefense.InvulnerableEffect.isPlaying )
        {
            leader.UnitDefense.InvulnerableEffect.Stop();
            leader.UnitDefense.InvulnerableEffect.Clear();
        }
        if( leader.UnitDefense.TeleportEffectUp.isPlaying )
        {
            leader.UnitDefense.TeleportEffectUp.Stop();
            leader.UnitDefense.TeleportEffectUp.Clear();
        }
        if( leader.UnitDefense.TeleportEffectDown.isPlaying )
        {
            leader.UnitDefense.TeleportEffectDown.Stop();
            leader.UnitDefense.TeleportEffectDown.Clear();
        }
	}
}
