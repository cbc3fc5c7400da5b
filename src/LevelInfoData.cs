using UnityEngine;

/// <summary>
/// Fixed facts about a level: the escape time and the McGuffins placed in it.
/// </summary>
public class LevelInfoData : MonoBehaviour
{
	/// <summary>Seconds the party has to reach the exit once the McGuffin is taken.</summary>
	public float escapeTime = 60f;

	[SerializeField]
	protected McGuffinData[] mcGuffins;

	/// <summary>
	/// The serialized list, or every McGuffinData under the level when none is set.
	/// </summary>
	public McGuffinData[] McGuffins
	{
		get
		{
			if ((mcGuffins == null || mcGuffins.Length == 0) && GameScene.Instance != null)
			{
				mcGuffins = GameScene.Instance.GetComponentsInChildren<McGuffinData>(true);
			}
			return mcGuffins ?? new McGuffinData[0];
		}
	}
}
