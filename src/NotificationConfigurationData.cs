/*
 * On Start, replaces each listed text mesh's text with its localized string, using the current
 * text as the key.
 */
using UnityEngine;

public class NotificationConfigurationData : MonoBehaviour
{
	public float timeLeft;
	public float timeShown=1.0f;
	
	public GameObject notificationObject;
	public tk2dTextMesh[] textToLocalise;
	
	void Start()
	{
		foreach(tk2dTextMesh text in textToLocalise)
		{
			text.SetText(LocalizationManager.String(text.text));
		}
	}
}
