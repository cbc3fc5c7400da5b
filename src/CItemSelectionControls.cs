using UnityEngine;
using System;

[System.Serializable]
public class ItemSelectionOption
{
    public ItemType itemType;               // Identifty of item provided by this 'selection'
    public UnitHealthDisplay countDisplay;  // Indicates the usability state of the associated item
    public tk2dSprite highlightSprite;      // Highlights when this option is selected by touch
}

/// <summary>
/// A plain serializable class like HeroSelectionControls: the owner calls Init once and then Update
/// every frame.
/// </summary>
[System.Serializable]
public class ItemSelectionControls
{
    /// <summary>
    /// The item a button gives comes from the matching option's itemType set in the inspector, not
    /// from the A/B/C order.
    /// </summary>
    public tk2dUIItem buttonOptionA;   // A button to "click" in order to select 'what ever item type is first'      in item selection.
    public tk2dUIItem buttonOptionB;   // A button to "click" in order to select 'what ever item type is second'     in item selection.
    public tk2dUIItem buttonOptionC;   // A button to "click" in order to select 'what ever item type is third'      in item selection.

    public ItemSelectionOption optionA; // "Presents" first item type
    public ItemSelectionOption optionB; // "Presents" second item type
    public ItemSelectionOption optionC; // "Presents" third item type

    public GameObject optionsDisplayRoot;   // If shown, the avaiable item option selection is visible.

    public tk2dUIItem selectedItemUIItem;   // Allows touch input on top of the 'selected' item.

    public ItemSelectionPredicate CanSelectPredicate;           // A predicate function for determining if the selcted item is able to changed into another item provided.

    protected tk2dUIManager uiManager;                          // Access to the tk2d UI manager for interaction testing.
    protected GlobalInputManager inputManager;                  // Access to global input manager for interaction testing.
    protected HealthDisplaySettings itemCountDisplaySettings;   // Access to the display settings for selected item's usage state

    protected int selectionTouchId;                 // An 'id' representing the touch used to assign 'main item to A|B|C'
    protected ItemSelectionOption previousItemSelection;  // If the current 'selectedItem' is 'AssignedToItem' then this 'ItemSelectionOption' represents the 'item type'

    // Called when any of the 'A|B|C' UI is pressed and the selection is allowed.
    public event ItemSelectedHandler OnSelectionAccepted;

    // Called to initialize the component
    public void Init(tk2dSpriteCollectionData sourceCollection, HealthDisplaySettings itemCountSettings, GlobalInputManager input, tk2dUIManager ui)
    {
        inputManager = input;
        uiManager = ui;

        itemCountDisplaySettings = itemCountSettings;

        // Each Init call adds another subscription, so Init must run only once.
        buttonOptionA.OnClickUIItem += OnButtonClicked;
        buttonOptionB.OnClickUIItem += OnButtonClicked;
        buttonOptionC.OnClickUIItem += OnButtonClicked;
    }

    // Respond to UI hit
    protected void OnButtonClicked(tk2dUIItem button)
    {
        // The sound plays before the predicate check, so refused picks still play it.
        AkSoundEngine.PostEvent("Play_Character_Select_Selection_On", button.gameObject);
        if (button == buttonOptionA)
        {
            // With no predicate assigned, every pick is accepted.
            if ((CanSelectPredicate == null) || CanSelectPredicate(optionA))
            {
                OnSelectionAccepted(optionA);
            }
        }
        else if (button == buttonOptionB)
        {
            if ((CanSelectPredicate == null) || CanSelectPredicate(optionB))
            {
                OnSelectionAccepted(optionB);
            }
        }
        else if (button == buttonOptionC)
        {
            if ((CanSelectPredicate == null) || CanSelectPredicate(optionC))
            {
                OnSelectionAccepted(optionC);
            }
        }
    }

    // Keep things updated
    public void Update()
    {
        // Counts are polled every frame from player progress, not pushed on change.
        UpdateItemCount(optionA);
        UpdateItemCount(optionB);
        UpdateItemCount(optionC);
    }

    // Update the item status
    protected void UpdateItemCount(ItemSelectionOption itemOption)
    {
        // Item types not listed below keep the defaults and show 0 of 1.
        float itemCurr = 0;
        float itemMax = 1;

        switch (itemOption.itemType)
        {
            case ItemType.HealingPotion:
                itemCurr = MainEngine.PlayerProgress.InventoryState.healingPotionCount;
                itemMax = MainEngine.ConsumableSettings.HealingPotionSettings.Capacity;
                break;

            case ItemType.InvulnerabilityPotion:
                itemCurr = MainEngine.PlayerProgress.InventoryState.invulnerabilityPotionCount;
                itemMax = MainEngine.ConsumableSettings.InvulnerabilityPotionSettings.Capacity;
                break;

            case ItemType.Bomb:
                itemCurr = MainEngine.PlayerProgress.InventoryState.bombCount;
                itemMax = MainEngine.ConsumableSettings.BombSettings.Capacity;
                break;
        }

        itemOption.countDisplay.SetHealthStatus(itemCurr, itemMax, itemCountDisplaySettings);
    }
}
