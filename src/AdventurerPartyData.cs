using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's hero party: its members in joining order (each hero's SystemAdventurerAI adds
/// itself on Start) and the leader among them, the member not in Follow. Each fixed step the living
/// followers walk behind the leader in marching order, each following the member ahead of it and
/// keeping apart from the others.
/// </summary>
public class AdventurerPartyData : BaseComponent
{
    [SerializeField]
    protected float followDistance = 32f;
    [SerializeField]
    protected float separationDistance = 24f;

    protected List<ServiceAdventurerPartyMember> members = new List<ServiceAdventurerPartyMember>();

    /// <summary>
    /// Every member that joined, dead ones included; a destroyed one compares equal to null.
    /// </summary>
    public IEnumerable<ServiceAdventurerPartyMember> PartyMembers
    {
        get { return members; }
    }

    public ServiceAdventurerPartyMember Leader
    {
        get
        {
            foreach (ServiceAdventurerPartyMember member in members)
            {
                if (member != null && member.IsLeader)
                {
                    return member;
                }
            }
            return null;
        }
    }

    public void AddMember(ServiceAdventurerPartyMember member)
    {
        if (!members.Contains(member))
        {
            members.Add(member);
        }
        member.MemberData.Party = this;
    }

    /// <summary>
    /// The members by class; null for a class the party lacks.
    /// </summary>
    public void ExtractMembers(out ServiceAdventurerPartyMember knight, out ServiceAdventurerPartyMember archer, out ServiceAdventurerPartyMember wizard)
    {
        knight = archer = wizard = null;
        foreach (ServiceAdventurerPartyMember member in members)
        {
            if (member == null)
            {
                continue;
            }
            switch (member.UnitStats.HeroClass)
            {
                case HeroClass.Tank: knight = member; break;
                case HeroClass.Range: archer = member; break;
                case HeroClass.Magic: wizard = member; break;
            }
        }
    }

    /// <summary>
    /// Analytics: the time each class spent leading ("Usage Time Tank", "... Range", "... Magic").
    /// </summary>
    public Dictionary<string, string> GetPartyEndLevelStats()
    {
        HeroClass[] classes = { HeroClass.Tank, HeroClass.Range, HeroClass.Magic };
        Dictionary<string, string> stats = new Dictionary<string, string>();
        foreach (HeroClass heroClass in classes)
        {
            float timeActive = 0f;
            foreach (ServiceAdventurerPartyMember member in members)
            {
                if (member != null && member.UnitStats.HeroClass == heroClass)
                {
                    timeActive += member.UnitStats.TimeActive;
                }
            }
            stats["Usage Time " + heroClass] = timeActive.ToString();
        }
        return stats;
    }

    protected void FixedUpdate()
    {
        ServiceAdventurerPartyMember leader = Leader;
        if (leader == null)
        {
            return;
        }

        MovementData ahead = leader.Movement;
        foreach (ServiceAdventurerPartyMember member in members)
        {
            if (member == null || member == leader || member.UnitStats.Health <= 0f)
            {
                continue;
            }

            member.Movement.Follow(ahead, followDistance);
            Vector2 position = member.transform.position;
            foreach (ServiceAdventurerPartyMember other in members)
            {
                // Members on the very same spot (just after a swap) are left alone: the push
                // direction is undefined there.
                if (other != null && other != member && other.UnitStats.Health > 0f &&
                    (Vector2)other.transform.position != position)
                {
                    member.Movement.SeparateFrom(other.Movement, separationDistance);
                }
            }
            ahead = member.Movement;
        }
    }
}
