using UnityEngine;

// This component waits to trigger a tutorial data step when a specific item from the game interface is selected
public class SystemItemGameInterfaceTutorialStep : BaseSystem
{
    public ItemType selectedItemType;   // The item type to wait for before triggering the tutorial step

    protected TutorialData tutorialData;    // Access message content events
    protected ItemSelectionControls itemSelectionControls;  // Access item selection controls

    // Called to initialize the component.
    protected override void Awake()
    {
        base.Awake();
        tutorialData = GetComponent<TutorialData>();
        // Looked up in Awake, so the game interface controller must already exist when this
        // awakes.
        itemSelectionControls = GameScene.Instance.FindGameInterfaceController().ItemSelectionControls;
    }

    // Called to register to events.
    protected override void RegisterDataEvents()
    {
        base.RegisterDataEvents();
        itemSelectionControls.OnSelectionAccepted += OnSelectionAccepted;
    }

    // Called to unregister from events.
    protected override void UnregisterDataEvents()
    {
        itemSelectionControls.OnSelectionAccepted -= OnSelectionAccepted;
        base.UnregisterDataEvents();
    }

    // Called when an item has been selected
    private void OnSelectionAccepted(ItemSelectionOption selectedOption)
    {
        // Other item types are ignored. Every matching pick calls UpdateActiveGameObjects again.
        if (selectedOption.itemType == selectedItemType)
        {
            tutorialData.UpdateActiveGameObjects();
        }
    }
}
