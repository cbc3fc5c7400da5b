using UnityEngine;

/// <summary>
/// One tutorial step: its name, the message shown with it, the objects displayed while it is the
/// current step (hints, arrows) and the objects its progress switches on and off.
/// </summary>
public class TutorialData : MonoBehaviour
{
	public string stepName;
	/// <summary>Localization id of the text put in the manager's message box.</summary>
	public string messageId;
	public GameObject[] displayedObjects = new GameObject[0];
	public GameObject[] enableOnUpdate = new GameObject[0];
	public GameObject[] disableOnUpdate = new GameObject[0];

	/// <summary>Shows or hides the step's own objects; TutorialManagerData calls it.</summary>
	public void SetDisplayed(bool displayed)
	{
		foreach (GameObject go in displayedObjects)
		{
			if (go != null)
			{
				go.SetActive(displayed);
			}
		}
	}

	/// <summary>
	/// The step's action was done: switches on and off the listed objects (enabling first, so an
	/// object in both lists ends up off).
	/// </summary>
	public void UpdateActiveGameObjects()
	{
		foreach (GameObject go in enableOnUpdate)
		{
			if (go != null)
			{
				go.SetActive(true);
			}
		}
		foreach (GameObject go in disableOnUpdate)
		{
			if (go != null)
			{
				go.SetActive(false);
			}
		}
	}
}
