using UnityEngine;

/// <summary>
/// An arrow on a circle around the leader pointing from source towards target; placed each frame
/// by SystemUIMapIndicatorManager.
/// </summary>
public class UIMapIndicatorData : MonoBehaviour
{
	public Transform	target;
	public Transform	source;
	public tk2dSprite	pointerPin;		// The pin drawn with the arrow
}
