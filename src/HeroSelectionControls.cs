using UnityEngine;
using System;

/// <summary>
/// Serializable so Unity saves these fields inline on the owning component. This is a plain class,
/// so the owner must call Init once and then Update every frame.
/// </summary>
[System.Serializable]
public class HeroSelectionControls
{
    public tk2dUIItem buttonKnightOption;   // A button to "click" in order to select 'knight'    as the main 'pc'
    public tk2dUIItem buttonArcherOption;   // A button to "click" in order to select 'archer'    as the main 'pc'
    public tk2dUIItem buttonWizardOption;   // A button to "click" in order to select 'wizard'    as the main 'pc'

    public HeroSelectionOption knightOption;    // Allows to 'visually' represent a 'knight' hero.
    public HeroSelectionOption archerOption;    // Allows to 'visually' represent an 'archer' hero.
    public HeroSelectionOption wizardOption;    // Allows to 'visually' represent an 'wizard' hero.

    public GameObject optionsDisplayRoot;   // If shown, the avaiable hero option selection is visible.

    public tk2dSprite selectedHeroSprite;   // Shows the management line when there is a 'selected' hero.
    public tk2dUIItem selectedHeroUIItem;   // Allows touch input on top of the 'selected' hero.

    public UnitHealthDisplay selectedHeroHealth;    // Indicates the heath state of the selected hero.

    public HeroSelectionPredicate CanSelectPredicate;           // A predicate function for determining if the selcted hero is able to changed into another hero.

    protected tk2dUIManager uiManager;                      // Access to the tk2d UI manager for interaction testing.
    protected GlobalInputManager inputManager;              // Access to global input manager for interaction testing.
    protected HealthDisplaySettings healthDisplaySettings;  // Access to the display settings for health/progress bar control

    protected int selectionTouchId;                 // An 'id' representing the touch used to assign 'main hero'
    protected HeroSelectionOption previousHeroSelection;  // If the current 'selectedHero' is 'AssignedToHero' then this 'HeroSelectionOption' represents the 'hero type'

    protected tk2dSprite knightSprite, archerSprite, wizardSprite;  // tk2dSprite of the buttons.

    // Called when the 'Knight', 'Archer' or 'Wizard' UI is pressed and the selection is allowed.
    public event HeroSelectedHandler OnSelectionAccepted;

    /// <summary>
    /// Must run before Update or UpdateSelection, because it resolves sprite ids, fills heroData
    /// and caches the button sprites. Each call adds another click subscription, so calling it
    /// twice delivers each click twice.
    /// </summary>
    public void Init(tk2dSpriteCollectionData sourceCollection, AdventurerPartyData heroParty, HealthDisplaySettings healthSettings, GlobalInputManager input, tk2dUIManager ui)
    {
        inputManager = input;
        uiManager = ui;

        // Retrieve the correct sprite data into the heroes
        healthDisplaySettings = healthSettings;
        knightOption.heroSelectedSpriteId = sourceCollection.GetSpriteIdByName(knightOption.heroSelectedSpriteName);
        archerOption.heroSelectedSpriteId = sourceCollection.GetSpriteIdByName(archerOption.heroSelectedSpriteName);
        wizardOption.heroSelectedSpriteId = sourceCollection.GetSpriteIdByName(wizardOption.heroSelectedSpriteName);

        knightOption.heroSpriteId = sourceCollection.GetSpriteIdByName(knightOption.heroSpriteName);
        archerOption.heroSpriteId = sourceCollection.GetSpriteIdByName(archerOption.heroSpriteName);
        wizardOption.heroSpriteId = sourceCollection.GetSpriteIdByName(wizardOption.heroSpriteName);

        // Fills each option's heroData through out parameters. A missing member leaves null, which
        // UpdateHealthStatus shows as 0 of 0.
        heroParty.ExtractMembers(out knightOption.heroData, out archerOption.heroData, out wizardOption.heroData);

        buttonKnightOption.OnClickUIItem += OnButtonClicked;
        buttonArcherOption.OnClickUIItem += OnButtonClicked;
        buttonWizardOption.OnClickUIItem += OnButtonClicked;

        knightSprite = buttonKnightOption.GetComponent<tk2dSprite>();
        archerSprite = buttonArcherOption.GetComponent<tk2dSprite>();
        wizardSprite = buttonWizardOption.GetComponent<tk2dSprite>();

        // Refresh the health display of each hero
        UpdateHealthStatus(knightOption);
        UpdateHealthStatus(archerOption);
        UpdateHealthStatus(wizardOption);
    }

    // Respond to UI hit
    protected void OnButtonClicked(tk2dUIItem button)
    {
        // The sound plays on every press, including presses that the predicate then refuses.
        AkSoundEngine.PostEvent("Play_Character_Select_Selection_On", button.gameObject);
        if (button == buttonKnightOption)
        {
            // With no predicate assigned, every pick is accepted.
            if ((CanSelectPredicate == null) || CanSelectPredicate(knightOption))
            {
                // Only raises the event and leaves the sprites alone; listeners are expected to
                // call UpdateSelection.
                OnSelectionAccepted(knightOption);
            }
        }
        else if (button == buttonArcherOption)
        {
            if ((CanSelectPredicate == null) || CanSelectPredicate(archerOption))
            {
                OnSelectionAccepted(archerOption);
            }
        }
        else if (button == buttonWizardOption)
        {
            if ((CanSelectPredicate == null) || CanSelectPredicate(wizardOption))
            {
                OnSelectionAccepted(wizardOption);
            }
        }
    }

    // Keep things updated
    public void Update()
    {
        // Health is polled every frame rather than pushed on change.
        UpdateHealthStatus(knightOption);
        UpdateHealthStatus(archerOption);
        UpdateHealthStatus(wizardOption);
    }

    public bool AreOptionsVisible()
    { return optionsDisplayRoot.activeSelf; }

    public void SetOptionsVisible(bool isVisible)
    {
        // Only calls SetActive when the state actually differs.
        if (AreOptionsVisible() != isVisible)
        {
            optionsDisplayRoot.SetActive(isVisible);
        }
    }

    // Update appearance to match that of the specific adventurer
    public void UpdateSelection(ServiceAdventurerPartyMember adventurer)
    {
        // Hero classes other than these three leave the sprites unchanged.
        switch (adventurer.UnitStats.HeroClass)
        {
            case HeroClass.Tank:
                UpdateSelection(knightOption);
                break;
            case HeroClass.Range:
                UpdateSelection(archerOption);
                break;
            case HeroClass.Magic:
                UpdateSelection(wizardOption);
                break;
        }
    }

    // Update appearance based on the standard knight/archer sprites or their 'selected' variants
    public void UpdateSelection(HeroSelectionOption selectedHero)
    {
        // Options are compared by reference. Passing null, or an option that isn't one of these
        // three, shows all three buttons unselected.
        knightSprite.spriteId = (selectedHero == knightOption) ? knightOption.heroSelectedSpriteId : knightOption.heroSpriteId;
        archerSprite.spriteId = (selectedHero == archerOption) ? archerOption.heroSelectedSpriteId : archerOption.heroSpriteId;
        wizardSprite.spriteId = (selectedHero == wizardOption) ? wizardOption.heroSelectedSpriteId : wizardOption.heroSpriteId;
    }

    // Update the health display for a hero option
    protected void UpdateHealthStatus(HeroSelectionOption selectedHero)
    {
        ServiceAdventurerPartyMember heroData = selectedHero.heroData;
        UpdateHealthStatus(selectedHero.healthDisplay, heroData);
    }

    // Update the health display of a single adventurer
    protected void UpdateHealthStatus(UnitHealthDisplay healthDisplay, ServiceAdventurerPartyMember heroData)
    {
        // With no hero data both values stay 0, so the display gets 0 of 0.
        float healthCurr = 0;
        float healthMax = 0;

        if (heroData != null)
        {
            healthCurr = heroData.UnitStats.Health;
            healthMax = heroData.UnitStats.MaxHealth;
        }

        healthDisplay.SetHealthStatus(healthCurr, healthMax, healthDisplaySettings);
    }
}
