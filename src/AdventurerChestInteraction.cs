using UnityEngine;

/// <summary>
/// Forces adventurers to move to and open chests within a certain range.
/// </summary>
[RequireComponent(typeof(MovementData))]
public class AdventurerChestInteraction : AdventurerInteraction
{
    #region Monobehaviors

    protected override void Awake()
    {
        base.Awake();
        this.chestData = null;
        this.movement = this.GetComponent<MovementData>();
    }

    #endregion
    #region Public Methods

    public override bool CanInteractWith(InteractableData interactable)
    {
        if (this.enabled && interactable != null)
        {
            ChestData newChestData = interactable.GetComponent<ChestData>();
            if (newChestData != null)
            {
                // Chests that are already open are never chosen again.
                return newChestData.enabled && !newChestData.IsOpen;
            }
        }
        return false;
    }

    public override void StartInteraction(InteractableData interactable)
    {
        this.interactable = interactable;
        this.chestData = this.interactable.GetComponent<ChestData>();
        // dropData is optional. Chests without TreasureDropData open without dropping loot.
        this.dropData = this.interactable.GetComponent<TreasureDropData>();
    }

    public override bool CanBeInterrupted()
    {
        return true;
    }

    public override bool StopInteraction()
    {
        this.interactable = null;
        this.chestData = null;
        return true;
    }

    public override void UpdateInteraction()
    {
        // A chest another adventurer opened meanwhile ends the interaction without opening it again.
        if (this.interactable == null || this.chestData.IsOpen)
        {
            this.interactable = null;
            this.chestData = null;
            return;
        }

        // Seeks the chest's interaction point each frame until within openRange.
        if (this.transform.GetPosition2D().IsNear(this.chestData.interactablePosition.position, this.chestData.openRange))
        {
            this.movement.StopMoving();

            // Inform the chest about the open.
            this.chestData.Open();
            if (!string.IsNullOrEmpty(this.chestData.openSoundEvent))
            {
                AkSoundEngine.PostEvent(this.chestData.openSoundEvent, this.chestData.gameObject);
            }
            if (this.dropData != null)
            {
                this.dropData.DropLoot();
            }
            

            // Change the depth, animation and sprite to open chest.
            tk2dSprite sprite = this.chestData.gameObject.GetComponent<tk2dSprite>();
            this.chestData.gameObject.transform.SetLocalDepth(this.chestData.opennedZPosition);
            // Assumes the chest has MovementData. With collisions off, units can pass through the
            // opened chest.
            this.chestData.GetComponent<MovementData>().AllowCollisions = false;
            if (sprite != null)
            {
                // The sprite id is looked up by name, so opennedSprite must exist in the chest
                // sprite's collection.
                sprite.spriteId = sprite.GetSpriteIdByName(this.chestData.opennedSprite);
            }
            

            this.interactable = null;
            this.chestData = null;
            return;
        }
        this.movement.Seek(this.chestData.interactablePosition.position);
    }

    #endregion
    #region Private Members
    /// <summary>
    /// Quick access to the chest data component we are interacting with.
    /// </summary>
    protected ChestData chestData;
    /// <summary>
    /// Reference to the drop data script
    /// </summary>
    protected TreasureDropData dropData;
    /// <summary>
    /// Quick access to the movement data component for the adventurer.
    /// </summary>
    protected MovementData movement;

    #endregion
}
