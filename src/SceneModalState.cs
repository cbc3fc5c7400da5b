using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the state of the modals, currently active and opened in a given scene.
/// </summary>
public class SceneModalState
{
	protected tk2dUIManager		uiManager;
	protected GlobalInputManager inputManager;
	/// <summary>
	/// The last element is the top modal. Only the top modal sets the raycast mask, the input flag
	/// and the time scale.
	/// </summary>
	protected List<ModalData>	openedModalStack;
	protected LayerMask			defaultLayerMask;

	public ModalStackChangedHandler	OnModalStackChanged;

	public SceneModalState(tk2dUIManager uiManager, GlobalInputManager inputManager)
	{
		this.uiManager = uiManager;
		this.inputManager = inputManager;
		this.openedModalStack = new List<ModalData>();
		// -1 sets every layer bit. The mask is replaced by the UI manager's mask when the first
		// modal opens.
		defaultLayerMask = -1;
	}

	/// <summary>
	/// List of modals currently open, ordered in FIFO.
	/// </summary>
	public List<ModalData> OpenedModalStack
	{
		get { return openedModalStack; }
	}

	/// <summary>
	/// Allows you to change the default uimanager layer mask, useful for scenes that allow multi-platform layer work.
	/// </summary>
	public LayerMask DefaultLayerMask
	{
		get
		{
			return defaultLayerMask;
		}
		set
		{
			defaultLayerMask = value;
		}
	}

	/// <summary>
	/// Gets a value indicating whether there is a modal currently open.
	/// </summary>
	/// <value><c>true</c> if there is at least one modal open; otherwise, <c>false</c>.</value>
	public bool HasModalOpen
	{
		get { return openedModalStack.Count > 0; }
	}

	public bool IsModalOnTop(ModalData modal)
	{
		return TopModal == modal;
	}

	public bool IsModalOpen(ModalData modal)
	{
		return openedModalStack.Contains(modal);
	}

	/// <summary>
	/// Gets the topmost modal, the one that's currently forwarding events.
	/// </summary>
	public ModalData TopModal
	{
		get
		{
			int total = openedModalStack.Count;
			return (total == 0) ? null : openedModalStack[total - 1];
		}
	}

	public void OpenModal(ModalData modal)
	{
		if (IsModalOpen(modal))
		{
			Debug.LogWarning("OpenModal called twice with the same modal " + modal.name);
			return;
		}

		ModalData previousModal = TopModal;

		// The mask is captured only for the first modal, so closing the last one restores the mask
		// that was active before any modal opened.
		if (openedModalStack.Count == 0)
		{
			defaultLayerMask = uiManager.raycastLayerMask;
		}

		ApplyModalSettings(modal);
		openedModalStack.Add(modal);

		if (modal.PostSoundEvents)
		{
			AkSoundEngine.PostEvent(modal.OpenSoundEvent, MainEngine.EngineComponent.LocalGameObject);
		}

		modal.LocalGameObject.SetActive(true);

		if (OnModalStackChanged != null)
		{
			// Handlers receive the modal that was on top before this change.
			OnModalStackChanged.Invoke(this, previousModal);
		}
	}

	public void CloseModal(ModalData modal)
	{
		if (!IsModalOpen(modal))
		{
			Debug.LogWarning("CloseModal called on inactive modal " + modal.name);
			return;
		}

		ModalData previousModal = TopModal;
		bool isOnTop = IsModalOnTop(modal);
		openedModalStack.Remove(modal);

		modal.LocalGameObject.SetActive(false);

		// Closing a modal below the top leaves the current settings in place. When the stack
		// empties, TopModal is null, and the defaults return with time scale 1.
		if (isOnTop)
		{
			ApplyModalSettings(TopModal);
		}

		if (modal.PostSoundEvents)
		{
			AkSoundEngine.PostEvent(modal.CloseSoundEvent, MainEngine.EngineComponent.LocalGameObject);
		}

		if (OnModalStackChanged != null)
		{
			OnModalStackChanged.Invoke(this, previousModal);
		}
	}

	internal void ApplyModalSettings(ModalData modal)
	{
		if (modal == null)
		{
			uiManager.raycastLayerMask = defaultLayerMask;
			inputManager.DisableInputEvents = false;
			Time.timeScale = 1.0f;
		}
		else
		{
			uiManager.raycastLayerMask = modal.ModalLayerMask;
			inputManager.DisableInputEvents = modal.DisableInputManagerEvents;
			Time.timeScale = modal.PauseGameTime ? 0.0f : 1.0f;
		}
	}
}
