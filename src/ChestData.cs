using System;
using UnityEngine;

/// <summary>
/// A chest that a hero walks to and opens (AdventurerChestInteraction): where the hero stands, how
/// close it must come, and the chest's opened sprite, depth and sound. It opens once.
/// </summary>
public class ChestData : MonoBehaviour
{
    /// <summary>Where the hero walks to; the chest itself when unset.</summary>
    public Transform interactablePosition;
    public float openRange = 40f;
    public string openSoundEvent;
    public string opennedSprite;
    public float opennedZPosition;

    protected bool isOpen;

    public event Action<ChestData> OnOpen;

    public bool IsOpen { get { return isOpen; } }

    protected void Awake()
    {
        if (interactablePosition == null)
        {
            interactablePosition = transform;
        }
    }

    public void Open()
    {
        if (isOpen)
        {
            return;
        }
        isOpen = true;
        if (OnOpen != null)
        {
            OnOpen(this);
        }
    }
}
