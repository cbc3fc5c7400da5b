using UnityEngine;

/// <summary>
/// Handles the opening animation and state change when a secret passage tile is revealed.
/// </summary>
[RequireComponent (typeof(tk2dSprite))]
[RequireComponent (typeof(SecretPassageData))]
[RequireComponent (typeof(AttackableData))]
public class SystemRevealSecretPassage : BaseSystem
{
    // Component references.
    protected tk2dSprite wallSprite;
    protected SecretPassageData secretPassageData;
    protected AttackableData attackableData;
    protected TutorialData tutorialData;
    protected MovementData movementData;

    // Number of party members inside the trigger, who reveal the secret passage.
    private int fogRevealingMembers;

    protected override void Awake ()
    {
        base.Awake ();

        wallSprite = GetComponent<tk2dSprite>();
        secretPassageData = GetComponent<SecretPassageData>();
        attackableData = GetComponent<AttackableData>();
        movementData = GetComponent<MovementData>();

        // Counts the party members that entered the trigger and have not left it.
        fogRevealingMembers = 0;
    }

    protected override void Start ()
    {
        base.Start ();

        // Applies the current state once at start, without waiting for an availability change.
        OnSecretPassageAvailabilityChanged ( secretPassageData );
        if (secretPassageData.IsOpen) {
            OpenPassage();
        }
    }

    #region Events.

    protected override void RegisterDataEvents ()
    {
        // Secret passage
        secretPassageData.OnAvailabilityChanged += OnSecretPassageAvailabilityChanged;
    }

    protected override void UnregisterDataEvents ()
    {
        secretPassageData.OnAvailabilityChanged -= OnSecretPassageAvailabilityChanged;
    }

    #endregion

    #region Data changes.

    /// <summary>
    /// Shows or hides the closed passage depending on its availability.
    /// </summary>
    /// <param name="data">Data.</param>
    protected virtual void OnSecretPassageAvailabilityChanged ( SecretPassageData data )
    {
        if (secretPassageData.IsAvailable)
        {
            // Wait until revealing it.
            if (!secretPassageData.IsOpen)
            {
                secretPassageData.closedPassageRoot.SetActive(true);
            }
        }
        else
        {
            // An unavailable passage hides its closed look and resets the wall tint.
            wallSprite.color = Color.white;
            secretPassageData.closedPassageRoot.SetActive(false);
        }

        // Always disable the opening animation if it is not open.
        if (!secretPassageData.IsOpen)
        {
            secretPassageData.passageRoot.SetActive(false);
        }
    }

    #endregion

    protected void OnTriggerEnter(Collider other)
    {
        ServiceAdventurerPartyMember partyMemberData = null;

        if (other.attachedRigidbody == null)
        {
            partyMemberData = other.GetComponent<ServiceAdventurerPartyMember>();
        }
        else
        {
            partyMemberData = other.attachedRigidbody.GetComponent<ServiceAdventurerPartyMember>();
        }

        if (partyMemberData != null)
        {
            ++this.fogRevealingMembers;
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        ServiceAdventurerPartyMember partyMemberData = null;

        if (other.attachedRigidbody == null)
        {
            partyMemberData = other.GetComponent<ServiceAdventurerPartyMember>();
        }
        else
        {
            partyMemberData = other.attachedRigidbody.GetComponent<ServiceAdventurerPartyMember>();
        }

        // The passage counts as empty only once every member that entered has left.
        if (partyMemberData != null)
        {
            --this.fogRevealingMembers;
        }

    }

    protected void OpenPassage ()
    {
        // update analytics for secret passages discovered
        if (!secretPassageData.IsOpen)
        {
            LevelStatsData stats = GameScene.Instance.FindLevelStatsData();
            stats.LogEvent(GameplayEventInt.SecretsFound);

            // The achievement is skipped in the "tutorial" pack and needs found secrets to reach
            // created secrets.
            if (MainEngine.PlayerProgress.ExpeditionState.currentLevelPack != "tutorial" && stats.GetValue(GameplayEventInt.SecretsFound) >= stats.GetValue(GameplayEventInt.SecretsCreated))
            {
                AchievementHelper.ReportProgress(AchievementHelper.FamousExplorer, 1);
            }
        }

        // Disable the obsoleted wall collider
        if (movementData != null)
        {
            movementData.AllowCollisions = false;
        }

        // Show the opening passages.
        secretPassageData.IsOpen = true;
        secretPassageData.passageRoot.SetActive(true);
        secretPassageData.closedPassageRoot.SetActive(false);
    }

    protected void FixedUpdate ()
    {
        // Check attacks on the hit point.
        if (secretPassageData.IsAvailable && !secretPassageData.IsOpen)
        {
            // Several bomb attacks in one tick call OpenPassage repeatedly. The IsOpen guard there
            // keeps the stat counted once.
            foreach (AttackDescription attack in attackableData.Attacks)
            {
                // Only bomb attacks open the passage.
                if (attack.AttackerFaction == AttackFaction.Bomb)
                {
                    OpenPassage();
                }
            }            
        }
        // Reset attacks.
        attackableData.Attacks.Clear ();

        if (secretPassageData.IsAvailable && secretPassageData.IsOpen && secretPassageData.fogBlocker != null)
        {
            ServiceAdventurerPartyMember leader = GameScene.Instance.AdventurerParty.Leader;

            // hack only disable the fog blocker if someone is inside the secret path.
            bool hideFog = (leader == null || fogRevealingMembers == 0);

            if (hideFog != secretPassageData.fogBlocker.enabled)
            {
                secretPassageData.fogBlocker.enabled = hideFog;
            }
        }
    }
}
