/*
 * Gathers the winning result modal's scene references for Unity serialization. These are the gold
 * and gem counters and their slide counters, roots and particle systems, the collected item's
 * display, glow and name, the navigation buttons, and a closable panel. No field is marked
 * NonSerialized, so unlike the losing modal's class this one keeps no runtime-only state.
 */
using UnityEngine;

[System.Serializable]
public class WinModalControls
{
    public ModalData                modal;
    public tk2dTextMesh             resultLabel;
    public tk2dTextMesh             goldCollectedCounter;
    public tk2dTextMesh             gemsCollectedCounter;

    /// <summary>
    /// These are kept apart from the counters above; each pair is held as two distinct text meshes.
    /// </summary>
    public tk2dTextMesh             goldCollectedSlideCounter;
    public tk2dTextMesh             gemsCollectedSlideCounter;

    public MacGuffinDescriptionData collectedMacGuffin;
    public GameObject               macGuffinGlow;

    public tk2dTextMesh             macGuffinName;

    public GameObject               goldCollectedRoot;
    public GameObject               gemsCollectedRoot;
    public ParticleSystem           goldParticleSystem;
    public ParticleSystem           gemParticleSystem;
    public GameObject               doubleGold;

    public GameObject               macGuffinTotalRoot;

    /// <summary>
    /// Nine text meshes named in three groups of three; each is a separate serialized reference,
    /// not an array.
    /// </summary>
    public tk2dTextMesh             macGuffinCount1_1;
    public tk2dTextMesh             macGuffinCount1_2;
    public tk2dTextMesh             macGuffinCount1_3;

    public tk2dTextMesh             macGuffinCount2_1;
    public tk2dTextMesh             macGuffinCount2_2;
    public tk2dTextMesh             macGuffinCount2_3;

    public tk2dTextMesh             macGuffinCount3_1;
    public tk2dTextMesh             macGuffinCount3_2;
    public tk2dTextMesh             macGuffinCount3_3;

    public tk2dUIItem               nextLevelButton;
    public tk2dUIItem               shareReplayButton;
    public tk2dUIItem               viewCollectionButton;

    public GameObject               macGuffinPanel;
    public tk2dUIItem               closePanelButton;

}
