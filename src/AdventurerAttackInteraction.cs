/*
 * Hands an attackable interactable to the adventurer's ServiceUnitAttack as its target and checks
 * it on each update. The interaction ends by clearing the interactable once that target is gone or
 * disabled. It never moves toward or strikes the target itself.
 */
using UnityEngine;

[RequireComponent(typeof(MovementData))]
[RequireComponent(typeof(ServiceUnitAttack))]
public class AdventurerAttackInteraction : AdventurerInteraction
{
	#region Monobehaviors
	
	protected override void Awake()
	{
		base.Awake();
        attack = GetComponent<ServiceUnitAttack>();
		movement = this.GetComponent<MovementData>();
	}
	
	#endregion
	#region Public Methods
	
	public override bool CanInteractWith(InteractableData interactable)
	{
		return this.enabled && interactable != null && interactable.HasComponent<AttackableData>() && interactable.GetComponent<AttackableData>().enabled;
	}
	
	public override void StartInteraction(InteractableData interactable)
	{
        this.interactable = interactable;
        attack.AttackTarget = this.interactable.GetComponent<AttackableData>();
	}
	
	public override bool CanBeInterrupted()
	{
		return true;
	}
	
	public override bool StopInteraction()
	{
        interactable = null;

        // With AttackPerRounds at zero the target is dropped on stop, while round-based attackers
        // keep it.
        if (attack.LoseTargetOnChange)
        {
            attack.AttackTarget = null;
        }
		return true;
	}
	
	public override void UpdateInteraction()
	{
        // Clearing interactable makes IsInteractionActive false, which is how this interaction
        // reports it has finished.
        if (attack.AttackTarget == null || !attack.AttackTarget.enabled)
		{
            interactable = null;
			return;
		}
		
        // Units without MoveInRange attack from where they stand, so any movement is halted.
        if (!attack.AttackData.MoveInRange)
        {
            this.movement.StopMoving();
        }
	}
    #endregion
    #region Private Members
    /// <summary>
    /// Quick access to the attack component of the adventurer.
    /// </summary>
    protected ServiceUnitAttack attack;
    /// <summary>
    /// Quick access to the movement data component for the adventurer.
    /// </summary>
    protected MovementData movement;
    #endregion
}
