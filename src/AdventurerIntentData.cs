using UnityEngine;

/// <summary>
/// What a party member wants to do next: stay idle, walk to Position or act on Interactable.
/// SystemAdventurerAI fills it from the touch held in ActiveTouchId and turns it into state
/// changes; on a leader swap the new leader copies the old leader's intent.
/// </summary>
public class AdventurerIntentData : MonoBehaviour
{
    /// <summary>
    /// Marker shown at the move target. A child SelectorData is used when none is set.
    /// </summary>
    [SerializeField]
    protected SelectorData moveSelectorData;

    protected AdventurerIntent intent;
    protected Vector2 position;
    protected InteractableData interactable;
    protected int activeTouchId = -1;
    protected bool confirmAction;

    protected void Awake()
    {
        if (moveSelectorData == null)
        {
            moveSelectorData = GetComponentInChildren<SelectorData>();
        }
    }

    public AdventurerIntent Intent
    {
        get { return intent; }
    }

    /// <summary>
    /// The move target; for an interact intent, the interactable's position when it was chosen.
    /// </summary>
    public Vector2 Position
    {
        get { return position; }
    }

    public InteractableData Interactable
    {
        get { return interactable; }
    }

    public SelectorData MoveSelectorData
    {
        get { return moveSelectorData; }
    }

    /// <summary>
    /// The finger driving this member, or -1 when none.
    /// </summary>
    public int ActiveTouchId
    {
        get { return activeTouchId; }
        set { activeTouchId = value; }
    }

    /// <summary>
    /// Set when the touch is released; an interact intent is only acted on once confirmed.
    /// </summary>
    public bool ConfirmAction
    {
        get { return confirmAction; }
        set { confirmAction = value; }
    }

    public void SetIdleIntent()
    {
        intent = AdventurerIntent.Idle;
        interactable = null;
    }

    public void SetMoveIntent(Vector2 target)
    {
        intent = AdventurerIntent.Move;
        position = target;
        interactable = null;
    }

    public void SetInteractableIntent(InteractableData target)
    {
        intent = AdventurerIntent.Interact;
        interactable = target;
        position = target.transform.position;
    }

    /// <summary>
    /// Copies another member's intent (not its touch id).
    /// </summary>
    public void SetIntent(AdventurerIntentData other)
    {
        intent = other.intent;
        position = other.position;
        interactable = other.interactable;
        confirmAction = other.confirmAction;
    }
}
