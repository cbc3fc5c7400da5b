using UnityEngine;

/// <summary>
/// Base class to represent computer controlled Adventurer actions
/// </summary>
[RequireComponent(typeof(SystemAdventurerAI))]
public abstract class AdventurerInteraction : MonoBehaviour
{
    
    #region Monobehaviors
    /// <summary>
    /// Subclasses overriding Awake must call base.Awake so the AI reference is set.
    /// </summary>
    protected virtual void Awake()
    {
        this.adventurerAI = GetComponent<SystemAdventurerAI>();
        interactable = null;
    }

    protected void Update()
    {
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Checks whether this type of AdventurerInteraction can interact with the interactable object.
    /// </summary>
    public abstract bool CanInteractWith(InteractableData interactable);
    /// <summary>
    /// Returns true whether the interaction can switch to another interaction in the middle.
    /// </summary>
    /// <returns></returns>
    public abstract bool CanBeInterrupted();
    /// <summary>
    /// Start attempting to interact with another object.  Do initialization here when starting an interaction.
    /// Like spawning particle effects and sound.
    /// </summary>
    public abstract void StartInteraction(InteractableData interactable);
    /// <summary>
    /// Stops an interaction with another object.  Returns false if stopping the interaction isn't advised right now.
    /// Overriden functions don't have to use the return statement.
    /// </summary>
    /// <returns>True if it was stopped, false otherwise.</returns>
    public abstract bool StopInteraction();
    /// <summary>
    /// Called by the AdventurerAI after StartInteraction is called.  This function is responsible for performing
    /// interactions. This shouldn't be marked as a monobehavior function.  This gets called continously per frame
    /// until the interaction reports that the interaction is finished.
    /// </summary>
    public abstract void UpdateInteraction();

    #endregion
    
    #region Public Properties

    /// <summary>
    /// Quick reference to the Adventurer's AI component.
    /// </summary>
    private SystemAdventurerAI AdventurerAI
    {
        get
        {
            return adventurerAI;
        }
    }
    
    /// <summary>
    /// AdventurerIntent component that is shared with the AdventurerAI script.
    /// </summary>
    public AdventurerIntentData AdventurerIntent
    {
        get
        {
            // Reads the AI's intent each time, so it is only valid after Awake has run.
            return adventurerAI.Intent;
        }
    }

    /// <summary>
    /// Quick access to the interactable that the monster has found.  Copied from AdventurerIntent.
    /// </summary>
    public InteractableData InteractableTarget
    {
        get
        {
            return this.interactable;
        }
    }
    
    /// <summary>
    /// An interaction counts as active exactly while interactable is non-null. Subclasses report
    /// that they are finished by setting it to null, and StopInteraction does the same.
    /// </summary>
    public virtual bool IsInteractionActive
    {
        get
        {
            return this.interactable != null;
        }
    }

    #endregion
    
    #region Private Fields

    /// <summary>
    /// Adventurer's AI component.
    /// </summary>
    private SystemAdventurerAI adventurerAI;
    /// <summary>
    /// Reference to the interactable.  Copy of AdventurerAI's interactable.
    /// </summary>
    protected InteractableData interactable;

    #endregion
}
