using UnityEngine;

/// <summary>
/// A party member's state machine state. Follow marks a follower and any other state the leader,
/// so RequestLeaderState makes a leader by leaving Follow. Every assignment raises OnStateChanged,
/// even with the same value, so the first Follow set by SystemAdventurerAI applies the follower
/// setup.
/// </summary>
public class AdventurerStateData : MonoBehaviour
{
    protected AdventurerState state;
    protected AdventurerInteraction currentInteraction;

    public event System.Action<AdventurerStateData> OnStateChanged;

    public AdventurerState State
    {
        get { return state; }
        set
        {
            state = value;
            if (OnStateChanged != null)
            {
                OnStateChanged(this);
            }
        }
    }

    public bool IsLeader
    {
        get { return state != AdventurerState.Follow; }
    }

    public AdventurerInteraction CurrentInteraction
    {
        get { return currentInteraction; }
        set { currentInteraction = value; }
    }

    /// <summary>
    /// Only a running interaction can refuse, through its own CanBeInterrupted.
    /// </summary>
    public bool CanBeInterrupted
    {
        get
        {
            return state != AdventurerState.Interactating || currentInteraction == null ||
                currentInteraction.CanBeInterrupted();
        }
    }
}
