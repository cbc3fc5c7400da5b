using UnityEngine;

/// <summary>
/// Marks the HUD object that holds the off-screen map indicators (SystemUIMapIndicatorManager).
/// </summary>
public class UIScreenIndicatorsData : MonoBehaviour
{
}
