using UnityEngine;

/// <summary>
/// Allows adventurers to move towards and 'attack' the McGuffin.  They will do nothing
/// unless another kind of interaction is overriding this one.
/// </summary>
[RequireComponent(typeof(MovementData))]
public class AdventurerMcGuffinInteraction : AdventurerInteraction
{
    #region Monobehaviors

    protected override void Awake()
    {
        base.Awake();
        this.mcGuffin = null;
        this.movement = this.GetComponent<MovementData>();
    }

    #endregion
    #region Public Methods

    public override bool CanInteractWith(InteractableData interactable)
    {
        // Both the InteractableData and the McGuffinData must be enabled.
        return this.enabled && interactable != null && interactable.enabled && 
            interactable.HasComponent<McGuffinData>() && interactable.GetComponent<McGuffinData>().enabled;
    }

    public override void StartInteraction(InteractableData interactable)
    {
        this.interactable = interactable;
        this.mcGuffin = this.interactable.GetComponent<McGuffinData>();
    }

    public override bool CanBeInterrupted()
    {
        return true;
    }

    public override bool StopInteraction()
    {
        this.interactable = null;
        this.mcGuffin = null;
        return true;
    }

    public override void UpdateInteraction()
    {
        if (interactable == null)
        {
            this.interactable = null;
            this.mcGuffin = null;
            return;
        }

        // Move towards the McGuffin and pickup if close enough.
        Vector2 interactorPosition = 
            ((Vector2)this.transform.position) + new Vector2(0, 40);

        // Distance is measured from a point 40 units above the adventurer's origin. Seek still
        // aims at the McGuffin's own position.
        Vector2 difference = interactorPosition - ((Vector2)this.mcGuffin.transform.position);
        float distance = difference.magnitude;
        // The comparison is strict: a distance equal to PickupRange does not pick up.
        if (distance < this.mcGuffin.PickupRange)
        {
            this.movement.StopMoving();
            // Setting IsDiscovered is the pickup. Clearing interactable then ends the interaction.
            this.mcGuffin.IsDiscovered = true;
            this.interactable = null;
            this.mcGuffin = null;
        }
        else
        {
            this.movement.Seek(this.mcGuffin.transform.GetPosition2D());
        }
    }

    #endregion
    #region Private Members
    /// <summary>
    /// Quick access to the McGuffin that the Hero is interacting with.
    /// </summary>
    protected McGuffinData mcGuffin;
    /// <summary>
    /// Quick access to the movement data component for the adventurer.
    /// </summary>
    protected MovementData movement;
    #endregion
}
