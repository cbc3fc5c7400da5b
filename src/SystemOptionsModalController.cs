using UnityEngine;

/// <summary>
/// Controller of the options modal. ChangeLayout shows the expedition buttons or the buttons used
/// outside an expedition; CancelConfirmation backs out of a pending confirmation, or closes the
/// modal when none is shown.
/// </summary>
[RequireComponent(typeof(ModalData))]
public class SystemOptionsModalController : BaseSystem
{
	public GameObject[]	expeditionObjects = new GameObject[0];		// Shown only with OptionsModalLayout.WithExpedition
	public GameObject[]	noExpeditionObjects = new GameObject[0];	// Shown only with OptionsModalLayout.WithoutExpedition
	public GameObject	confirmationPanel;		// A pending "are you sure" panel, if any

	protected ModalData modalData;

	protected override void Awake()
	{
		base.Awake();
		modalData = GetComponent<ModalData>();
	}

	public void ChangeLayout(OptionsModalLayout layout)
	{
		foreach (GameObject go in expeditionObjects)
		{
			go.SetActive(layout == OptionsModalLayout.WithExpedition);
		}
		foreach (GameObject go in noExpeditionObjects)
		{
			go.SetActive(layout == OptionsModalLayout.WithoutExpedition);
		}
	}

	/// <summary>
	/// Called by the back key while a modal is open.
	/// </summary>
	public void CancelConfirmation()
	{
		if (confirmationPanel != null && confirmationPanel.activeSelf)
		{
			confirmationPanel.SetActive(false);
			MainEngine.PlaySoundBack();
		}
		else if (modalData.IsOpen)
		{
			MainEngine.PlaySoundBack();
			modalData.CloseModal();
		}
	}
}
