using UnityEngine;

/// <summary>
/// A dropped consumable that SystemConsumableDrop adds to the inventory when picked up.
/// </summary>
public class ConsumableDropData : MonoBehaviour
{
    public ConsumableType type;
    public int quantity = 1;
    /// <summary>Colour of the "+N" floating text.</summary>
    public Color textColor = Color.white;
}
