/*
 * Walks the adventurer to an enabled, unpowered trap's disarm point and disarms it there.
 * CanInteractWith accepts the trap and StartInteraction caches its ServiceTrap. Each
 * UpdateInteraction then seeks DisarmPosition. Once within 0.1 units of it, the update stops the
 * adventurer, disarms and disables the trap, and clears both references to end the interaction.
 */
using UnityEngine;

/// <summary>
/// Allow adventurers to disarm traps
/// </summary>
[RequireComponent(typeof(MovementData))]
public class AdventurerDisarmInteraction : AdventurerInteraction
{
    #region Monobehaviors
    
    protected override void Awake()
    {
        base.Awake();
        trap = null;
        movement = this.GetComponent<MovementData>();
    }

    #endregion
    #region Public Methods
    
    public override bool CanInteractWith(InteractableData interactable)
    {
        if (this.enabled && interactable != null)
        {
            ServiceTrap trapObject = interactable.GetComponent<ServiceTrap>();
            if (trapObject != null)
            {
                // Powered traps are refused, so only unpowered ones are offered for disarming.
                return trapObject.enabled && !trapObject.TrapState.isPowered;
            }
        }
        return false;
    }
    
    public override void StartInteraction(InteractableData interactable)
    {
        this.interactable = interactable;
        
        this.trap = this.interactable.GetComponent<ServiceTrap>();
    }
    
    public override bool CanBeInterrupted()
    {
        return true;
    }
    
    public override bool StopInteraction()
    {
        this.interactable = null;
        this.trap = null;
        return true;
    }
    
    public override void UpdateInteraction()
    {
        if (this.interactable == null)
        {
            this.interactable = null;
            this.trap = null;
            return;
        }

        if (this.transform.GetPosition2D().IsNear(this.trap.DisarmPosition, 0.1f))
        {
            this.movement.StopMoving();
            this.trap.SetArmState(false);
            // Disabling the ServiceTrap makes CanInteractWith reject this trap afterwards, so it
            // is not picked again.
            this.trap.enabled = false;
            this.interactable = null;
            this.trap = null;
            return;
        }
        // Seek is issued again on every update until the 0.1 radius is reached.
        this.movement.Seek(this.trap.DisarmPosition);
    }
    
    #endregion
    #region Private Members
    /// <summary>
    /// Quick access to the trap we are interacting with.
    /// </summary>
    protected ServiceTrap trap;
    /// <summary>
    /// Quick access to the movement data component for the adventurer.
    /// </summary>
    protected MovementData movement;

    #endregion
}
