/*
 * Holds the scene references and layout numbers for the losing result modal, grouped so Unity can
 * serialize them as one block. The fields set in the inspector come first. Unity serialization
 * skips the fields marked NonSerialized, so on load these start as null lists, zero counts and
 * zero vectors until runtime code fills them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LoseModalControls
{
    public ModalData                modal;
    public tk2dTextMesh             resultLabel;

    public tk2dTextMesh             nowAvailableLabel;
    public tk2dTextMesh             goldCollectedCounter;
    public tk2dTextMesh             gemsCollectedCounter;
    public MacGuffinDescriptionData firstCollectedMacGuffin;
    public ItemImageData            firstUnlockableItem;

    public float                    collectedMacGuffinOffset;
    public float                    collectedMacGuffinWidth;

    public tk2dUIItem               endGameButton;
    public tk2dUIItem               shareReplayButton;
    public tk2dUIItem               leaderboardsButton;

    public int                      maxUnlockableItems;

    /// <summary>
    /// Not serialized, so this list is null after loading until code assigns it.
    /// </summary>
    [System.NonSerialized]
    public List<MacGuffinDescriptionData>   allCollectedMacGuffin;
    [System.NonSerialized]
    public List<ItemImageData>              allUnlockables;

    /// <summary>
    /// Where the templates stand before the first sync moves them; each sync centres from here.
    /// </summary>
    [System.NonSerialized]
    public Vector3                  firstCollectedMacGuffinPosition;
    [System.NonSerialized]
    public Vector3                  firstUnlockableItemPosition;

    /// <summary>
    /// Runtime counters that Unity leaves at zero on load, since they are not serialized.
    /// </summary>
    [System.NonSerialized]
    public int                      collectedMacGuffinCount;
    [System.NonSerialized]
    public int                      unlockableItemsCount;
}
