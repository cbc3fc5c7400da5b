/*
 * Copies the scene's MacGuffin ids onto each sprite's MacGuffinDescriptionData in order and
 * refreshes it. The loop stops at the shorter list, so extra sprites keep their old ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationConfigurationMacGuffinAvailableData : MonoBehaviour
{
    public tk2dSprite[] macGuffinImages;

	public void SetMacGuffinImage()
	{
		
        List<MacGuffinDescriptionData> macGuffins = GameScene.Instance.FindMacGuffins();
        for (int a = 0; a < macGuffinImages.Length && a < macGuffins.Count; ++a)
        {
            macGuffinImages[a].GetComponent<MacGuffinDescriptionData>().id = macGuffins[a].GetComponent<MacGuffinDescriptionData>().id;
            macGuffinImages[a].GetComponent<MacGuffinDescriptionData>().UpdateMacGuffin();
        }
    }

}
