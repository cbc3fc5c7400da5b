using UnityEngine;

/// <summary>
/// Controller of the options modal. ChangeLayout shows the expedition buttons or the buttons used
/// outside an expedition; CancelConfirmation backs out of a pending confirmation, or closes the
/// modal when none is shown. Help and credits close the modal and leave its scene loaded, so their
/// back returns to it.
/// </summary>
[RequireComponent(typeof(ModalData))]
public class SystemOptionsModalController : BaseSystem
{
	public GameObject[]	expeditionObjects = new GameObject[0];		// Shown only with OptionsModalLayout.WithExpedition
	public GameObject[]	noExpeditionObjects = new GameObject[0];	// Shown only with OptionsModalLayout.WithoutExpedition
	public GameObject	confirmationPanel;		// A pending "are you sure" panel, if any
	public tk2dUIItem	musicButton;
	public GameObject	musicOff;				// Shown while the music is off
	public tk2dUIItem	soundButton;
	public GameObject	soundOff;				// Shown while the sounds are off
	public tk2dUIItem	everyplayButton;		// Shown only where MainEngine.EveryPlaySupported
	public GameObject	everyplayOff;			// Shown while video recording is off
	public tk2dUIItem	helpButton;
	public tk2dUIItem	creditsButton;
	public tk2dUIItem	abandonButton;			// One of expeditionObjects; opens the confirmation panel
	public tk2dUIItem	confirmAbandonButton;	// On the confirmation panel
	public tk2dUIItem	cancelButton;			// On the confirmation panel

	protected ModalData modalData;

	protected override void Awake()
	{
		base.Awake();
		modalData = GetComponent<ModalData>();
	}

	protected override void RegisterDataEvents()
	{
		modalData.OnOpen += ShowOptions;
		musicButton.OnClick += OnMusicButtonClicked;
		soundButton.OnClick += OnSoundButtonClicked;
		everyplayButton.OnClick += OnEveryplayButtonClicked;
		helpButton.OnClick += OnHelpButtonClicked;
		creditsButton.OnClick += OnCreditsButtonClicked;
		abandonButton.OnClick += OnAbandonButtonClicked;
		confirmAbandonButton.OnClick += OnConfirmAbandonButtonClicked;
		cancelButton.OnClick += CancelConfirmation;
	}

	protected override void UnregisterDataEvents()
	{
		modalData.OnOpen -= ShowOptions;
		musicButton.OnClick -= OnMusicButtonClicked;
		soundButton.OnClick -= OnSoundButtonClicked;
		everyplayButton.OnClick -= OnEveryplayButtonClicked;
		helpButton.OnClick -= OnHelpButtonClicked;
		creditsButton.OnClick -= OnCreditsButtonClicked;
		abandonButton.OnClick -= OnAbandonButtonClicked;
		confirmAbandonButton.OnClick -= OnConfirmAbandonButtonClicked;
		cancelButton.OnClick -= CancelConfirmation;
	}

	protected void ShowOptions(ModalData modal)
	{
		musicOff.SetActive(!MainEngine.MusicEnabled);
		soundOff.SetActive(!MainEngine.SoundsEnabled);
		everyplayOff.SetActive(!MainEngine.EveryPlayEnabled);
		everyplayButton.gameObject.SetActive(MainEngine.EveryPlaySupported);
	}

	protected void OnMusicButtonClicked()
	{
		MainEngine.PlaySoundForward();
		MainEngine.SetMusicEnabled(!MainEngine.MusicEnabled);
		ShowOptions(modalData);
	}

	protected void OnSoundButtonClicked()
	{
		MainEngine.PlaySoundForward();
		MainEngine.SetSoundEnabled(!MainEngine.SoundsEnabled);
		ShowOptions(modalData);
	}

	protected void OnEveryplayButtonClicked()
	{
		MainEngine.PlaySoundForward();
		MainEngine.SetEveryplayEnabled(!MainEngine.EveryPlayEnabled);
		ShowOptions(modalData);
	}

	// The open modal would keep its raycast mask and time scale over the help and credits scenes.
	protected void OnHelpButtonClicked()
	{
		MainEngine.PlaySoundForward();
		modalData.CloseModal();
		MainEngine.SwitchToScene(MainEngine.HelpSceneData);
	}

	protected void OnCreditsButtonClicked()
	{
		MainEngine.PlaySoundForward();
		modalData.CloseModal();
		MainEngine.SwitchToScene(MainEngine.CreditsSceneData);
	}

	protected void OnAbandonButtonClicked()
	{
		MainEngine.PlaySoundForward();
		confirmationPanel.SetActive(true);
	}

	// Closing the modal first gives the loading screen back the time scale a pausing modal stops.
	protected void OnConfirmAbandonButtonClicked()
	{
		GlobalFlurryManager.logEvent(AnalyticsEvents.AbandonExpedition);
		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.EndOfExpedition, false, MainEngine.PlayerProgress.GetEndExpeditionStats(true));
		MainEngine.PlayerProgress.ExpeditionState.EndExpedition();
		MainEngine.PlayerProgress.Save();
		MainEngine.PlaySoundBack();
		modalData.CloseModal();
		MainEngine.SwitchToScene(MainEngine.TeamSetupSceneData, SceneSwitchOptions.RequiresLoadingScreen | SceneSwitchOptions.UnloadOtherScenes);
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
