/*
 * Sets a monster status bar's look from how far the monster's level exceeds the party leader's.
 * Awake turns six inspector sprite names into ids within one sprite collection.
 * SetDifficultyByLevel compares the level gap with two thresholds to pick the impossible, hard or
 * normal ids. SetVisuals then applies the background id and shows or hides the overlay sprite,
 * where an overlay id of -1 means no overlay.
 */
using UnityEngine;

public class StatusBarMonsterDifficultyData : BaseComponent
{
    #region Inspector fields
    [SerializeField]
    protected int hardMonsterLevelDifference;
    [SerializeField]
    protected int impossibleMonsterLevelDifference;
    [SerializeField]
    protected tk2dSpriteCollectionData spriteCollection;
    [SerializeField]
    protected tk2dSprite monsterOverlaySprite;
    [SerializeField]
    protected string normalMonsterBackgroundSpriteName;
    [SerializeField]
    protected string hardMonsterBackgroundSpriteName;
    [SerializeField]
    protected string impossibleMonsterBackgroundSpriteName;
    [SerializeField]
    protected string normalMonsterOverlaySpriteName;
    [SerializeField]
    protected string hardMonsterOverlaySpriteName;
    [SerializeField]
    protected string impossibleMonsterOverlaySpriteName;    
    #endregion

    #region Cached components
    private Renderer monsterOverlayRenderer;
    #endregion

    #region Properties
    private int normalMonsterBackgroundSpriteId;
    private int hardMonsterBackgroundSpriteId;
    private int impossibleMonsterBackgroundSpriteId;
    private int normalMonsterOverlaySpriteId;
    private int hardMonsterOverlaySpriteId;
    private int impossibleMonsterOverlaySpriteId;
    #endregion

    public void SetDifficultyByLevel(int monsterLevel, tk2dSprite backgroundSprite)
    {
        ServiceAdventurerPartyMember leader = GameScene.Instance.AdventurerParty.Leader;
        // Without a leader or a target sprite nothing changes, so the bar keeps whatever look it
        // had.
        if (leader == null || backgroundSprite == null)
        {
            return;
        }
        int levelDifference = monsterLevel - leader.UnitStats.UnitLevel;
        // The impossible threshold is checked first, so a gap that meets both thresholds lands
        // there. Example with hard 3 and impossible 5 against a level 8 leader: level 13 gives 5
        // and is impossible, and level 12 gives 4 and is hard. Level 10 gives 2 and is normal, as
        // are negative gaps. If the impossible threshold is not above the hard one, the hard
        // branch is never reached.
        if (levelDifference >= impossibleMonsterLevelDifference)
        {
            SetVisuals(backgroundSprite, impossibleMonsterBackgroundSpriteId, impossibleMonsterOverlaySpriteId);
        }
        else if (levelDifference >= hardMonsterLevelDifference)
        {
            SetVisuals(backgroundSprite, hardMonsterBackgroundSpriteId, hardMonsterOverlaySpriteId);
        }
        else
        {
            // Passing -1 hides the overlay for ordinary monsters.
            SetVisuals(backgroundSprite, normalMonsterBackgroundSpriteId, -1);
        }
    }

    private void SetVisuals(tk2dSprite backgroundSprite, int backgroundSpriteId, int overlaySpriteId)
    {
        backgroundSprite.spriteId = backgroundSpriteId;
        // A hard or impossible overlay name that was not found in the collection also resolved to
        // -1 in Awake, so it hides the overlay too.
        if (overlaySpriteId == -1)
        {
            if (monsterOverlayRenderer.enabled)
            {
                monsterOverlayRenderer.enabled = false;
            }
        }
        else
        {
            if (!monsterOverlayRenderer.enabled)
            {
                monsterOverlayRenderer.enabled = true;
            }
            monsterOverlaySprite.spriteId = overlaySpriteId;
        }
    }

    public void SetVisible(bool visibility)
    {
        // Only the overlay renderer is toggled and the background sprite is untouched. The next
        // SetDifficultyByLevel with a hard or impossible gap turns the overlay back on.
        if (monsterOverlayRenderer.enabled != visibility)
        {
            monsterOverlayRenderer.enabled = visibility;
        }
    }

    #region MonoBehavior
    protected void Awake()
    {
        monsterOverlayRenderer = monsterOverlaySprite.renderer;
        if (spriteCollection == null)
        {
            normalMonsterBackgroundSpriteId = -1;
            hardMonsterBackgroundSpriteId = -1;
            impossibleMonsterBackgroundSpriteId = -1;
            normalMonsterOverlaySpriteId = -1;
            hardMonsterOverlaySpriteId = -1;
            impossibleMonsterOverlaySpriteId = -1;
        }
        else 
        {
            // The second argument is the id returned when a name is absent, which puts missing
            // names on the same -1 convention as a missing collection.
            normalMonsterBackgroundSpriteId = spriteCollection.GetSpriteIdByName(normalMonsterBackgroundSpriteName, -1);                                 
            hardMonsterBackgroundSpriteId = spriteCollection.GetSpriteIdByName(hardMonsterBackgroundSpriteName, -1);                                 
            impossibleMonsterBackgroundSpriteId = spriteCollection.GetSpriteIdByName(impossibleMonsterBackgroundSpriteName, -1);                                 
            normalMonsterOverlaySpriteId = spriteCollection.GetSpriteIdByName(normalMonsterOverlaySpriteName, -1);                                 
            hardMonsterOverlaySpriteId = spriteCollection.GetSpriteIdByName(hardMonsterOverlaySpriteName, -1);                                 
            impossibleMonsterOverlaySpriteId = spriteCollection.GetSpriteIdByName(impossibleMonsterOverlaySpriteName, -1);
        }        
    }
    #endregion

    #region Reset
    protected void Reset()
    {
        spriteCollection = null;
        normalMonsterBackgroundSpriteName = string.Empty;
        hardMonsterBackgroundSpriteName = string.Empty;
        impossibleMonsterBackgroundSpriteName = string.Empty;
        monsterOverlaySprite = null;
        normalMonsterOverlaySpriteName = string.Empty;
        hardMonsterOverlaySpriteName = string.Empty;
        impossibleMonsterOverlaySpriteName = string.Empty;
    }
    #endregion
}
