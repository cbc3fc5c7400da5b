using UnityEngine;

/// <summary>
/// An area the party can leave the level through (isExit), centred on this object. GameScene
/// watches it: reaching it while escaping completes the level, reaching it while exploring asks
/// whether to leave without the McGuffin, and seeing it through the fog discovers the exit.
/// </summary>
public class ExitAreaData : MonoBehaviour
{
	public bool isExit = true;
	public Vector2 areaSize = new Vector2(64f, 64f);

	public bool Contains(Vector2 position)
	{
		Vector2 center = transform.position;
		return Mathf.Abs(position.x - center.x) <= areaSize.x * 0.5f && Mathf.Abs(position.y - center.y) <= areaSize.y * 0.5f;
	}
}
