using UnityEngine;

/// <summary>
/// Root component of a modal. OpenModal pushes it on its scene's SceneModalState, which applies the
/// raycast mask, the input flag and the time scale (0 for a pausing modal), posts the open sound and
/// activates the modal; CloseModal pops it and reverses all of that. A modal that is not open hides
/// itself on its first Update, once the components on it have started.
/// </summary>
public class ModalData : BaseComponent
{
	public bool			PostSoundEvents = false;
	public string		OpenSoundEvent = string.Empty;
	public string		CloseSoundEvent = string.Empty;
	public LayerMask	ModalLayerMask = -1;			// tk2dUIManager raycast mask while this modal is on top
	public bool			DisableInputManagerEvents = true;
	public bool			PauseGameTime = false;

	/// <summary>
	/// Parameter of the last OpenModal, e.g. the StoreTabs name for the store.
	/// </summary>
	[System.NonSerialized]
	public string		openingParam = string.Empty;

	/// <summary>
	/// Raised after the modal has been pushed and activated.
	/// </summary>
	public event System.Action<ModalData> OnOpen;

	protected SceneModalState modalState;
	protected bool initialVisibilityApplied;

	public bool IsOpen
	{
		get { return modalState != null && modalState.IsModalOpen(this); }
	}

	public void OpenModal(string openingParam)
	{
		if (IsOpen)
		{
			Debug.LogWarning("OpenModal called on the open modal " + name);
			return;
		}

		this.openingParam = openingParam;
		// FindParentScene also maps a modal that is not reparented yet to the scene that loaded it.
		modalState = MainEngine.FindParentScene(LocalTransform).SceneModalState;
		modalState.OpenModal(this);

		if (OnOpen != null)
		{
			OnOpen(this);
		}
	}

	public void CloseModal()
	{
		if (modalState == null)
		{
			Debug.LogWarning("CloseModal called on the never opened modal " + name);
			return;
		}

		modalState.CloseModal(this);
	}

	protected void Update()
	{
		if (!initialVisibilityApplied)
		{
			initialVisibilityApplied = true;
			if (!IsOpen)
			{
				LocalGameObject.SetActive(false);
			}
		}
	}
}
