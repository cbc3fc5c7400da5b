using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a tutorial as an ordered list of steps. The first remaining step is the one displayed;
/// completing or removing it displays the next. In a level, ShowTutorial puts a step in front when
/// the game reaches it (a secret opened...). A level without a tutorial has no manager.
/// </summary>
public class TutorialManagerData : MonoBehaviour
{
	public List<TutorialData> steps = new List<TutorialData>();
	public GameObject messageBox;
	public tk2dTextMesh messageLabel;
	/// <summary>Optional close button of the message box.</summary>
	public tk2dUIItem closeButton;

	protected TutorialData CurrentStep
	{
		get { return steps.Count > 0 ? steps[0] : null; }
	}

	protected void Start()
	{
		steps.RemoveAll(step => step == null);
		foreach (TutorialData step in steps)
		{
			step.SetDisplayed(false);
		}
		DisplayCurrentStep();
		if (closeButton != null)
		{
			closeButton.OnClick += HideMessageBox;
		}
	}

	protected void OnDestroy()
	{
		if (closeButton != null)
		{
			closeButton.OnClick -= HideMessageBox;
		}
	}

	public bool IsDisplayingTutorialStep(string stepName)
	{
		return CurrentStep != null && CurrentStep.stepName == stepName;
	}

	/// <summary>Ends the step if it is the one displayed, and displays the next.</summary>
	public void CompletedTutorialStep(string stepName)
	{
		if (IsDisplayingTutorialStep(stepName))
		{
			RemoveTutorialStep(stepName);
		}
	}

	public void RemoveTutorialStep(string stepName)
	{
		int index = steps.FindIndex(step => step != null && step.stepName == stepName);
		if (index < 0)
		{
			return;
		}
		steps[index].SetDisplayed(false);
		steps.RemoveAt(index);
		if (index == 0)
		{
			DisplayCurrentStep();
		}
	}

	/// <summary>Drops every step and hides the message box: the tutorial is over.</summary>
	public void Clear()
	{
		foreach (TutorialData step in steps)
		{
			if (step != null)
			{
				step.SetDisplayed(false);
			}
		}
		steps.Clear();
		HideMessageBox();
	}

	/// <summary>Displays the given step now, in front of the others, with its message.</summary>
	public void ShowTutorial(TutorialData step)
	{
		if (step == null)
		{
			return;
		}
		if (CurrentStep != null && CurrentStep != step)
		{
			CurrentStep.SetDisplayed(false);
		}
		steps.Remove(step);
		steps.Insert(0, step);
		DisplayCurrentStep();
		ShowMessageBox();
	}

	public void ShowMessageBox()
	{
		if (messageBox != null)
		{
			messageBox.SetActive(true);
		}
		UpdateMessage();
	}

	public void HideMessageBox()
	{
		if (messageBox != null)
		{
			messageBox.SetActive(false);
		}
	}

	protected void DisplayCurrentStep()
	{
		if (CurrentStep != null)
		{
			CurrentStep.SetDisplayed(true);
		}
		UpdateMessage();
	}

	protected void UpdateMessage()
	{
		if (messageLabel != null && CurrentStep != null && !string.IsNullOrEmpty(CurrentStep.messageId))
		{
			messageLabel.SetText(LocalizationManager.String(CurrentStep.messageId));
		}
	}
}
