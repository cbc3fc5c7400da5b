using UnityEngine;

/// <summary>
/// A hero's place in the party: the party it joined, whether it leads from the start, and the
/// torch it carries. The torch is a FogVisionData object parented to the hero that holds it (the
/// leader; a separate child object). A torch under the hero at Awake is carried from the start.
/// </summary>
public class AdventurerPartyMemberData : BaseComponent
{
    [SerializeField]
    protected bool startAsLeader;
    [SerializeField]
    protected FogVisionData torch;

    protected void Awake()
    {
        if (torch == null)
        {
            torch = GetComponentInChildren<FogVisionData>();
        }
    }

    /// <summary>
    /// Set by AdventurerPartyData.AddMember.
    /// </summary>
    public AdventurerPartyData Party { get; internal set; }

    public bool StartAsLeader
    {
        get { return startAsLeader; }
        set { startAsLeader = value; }
    }

    /// <summary>
    /// True while the torch is under this hero. A hero that gave it away may still name it.
    /// </summary>
    protected bool HasTorch
    {
        get { return torch != null && torch.LocalTransform.IsChildOf(LocalTransform); }
    }

    /// <summary>
    /// Takes the torch from the member carrying it; when no member does, takes the one this hero
    /// was given or else a loose one under the party (e.g. one dropped earlier).
    /// </summary>
    public void EnsureHasTorch()
    {
        if (HasTorch)
        {
            return;
        }
        foreach (ServiceAdventurerPartyMember member in Party.PartyMembers)
        {
            if (member != null && member.MemberData.HasTorch)
            {
                TakeTorchFrom(member.MemberData);
                return;
            }
        }
        Carry(torch != null ? torch : Party.GetComponentInChildren<FogVisionData>());
    }

    /// <summary>
    /// Moves the other member's torch onto this one. If it has none, this one just makes sure it
    /// has a torch.
    /// </summary>
    public void TakeTorchFrom(AdventurerPartyMemberData other)
    {
        if (!other.HasTorch)
        {
            EnsureHasTorch();
            return;
        }
        Carry(other.torch);
        other.torch = null;
    }

    /// <summary>
    /// Leaves the torch where it is, under the party, so its light stays where the hero fell.
    /// </summary>
    public void DropTorch()
    {
        if (!HasTorch)
        {
            return;
        }
        torch.LocalTransform.parent = Party.LocalTransform;
        torch = null;
    }

    /// <summary>
    /// The torch object becomes a child of this hero, centred on it (its depth is kept).
    /// </summary>
    protected void Carry(FogVisionData newTorch)
    {
        if (newTorch == null)
        {
            return;
        }
        torch = newTorch;
        Transform torchTransform = newTorch.LocalTransform;
        torchTransform.parent = LocalTransform;
        torchTransform.localPosition = new Vector3(0f, 0f, torchTransform.localPosition.z);
    }
}
