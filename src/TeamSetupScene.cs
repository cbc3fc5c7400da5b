using System.Collections;
using UnityEngine;

/// <summary>
/// Brings logic to the Team Setup scene.
/// </summary>
public class TeamSetupScene : BaseScene
{
	protected static TeamSetupScene localInstance;
	protected SystemTeamSetupController teamSetupController;
	
	protected ModalData optionsModal;

	public TeamSetupScene()
	{
	}

	/// <summary>
	/// Gets the current active instance of the scene.
	/// </summary>
	public static TeamSetupScene Instance
	{
		get
		{
			return localInstance;
		}
	}

	/// <summary>
	/// Gets the options modal.
	/// </summary>
	public ModalData OptionsModal
	{
		get { return optionsModal; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		// Set in Awake and never cleared here, so it keeps pointing at the last scene instance.
		localInstance = this;
		teamSetupController = GetComponent<SystemTeamSetupController>();
	}

	protected override void Start()
	{
		base.Start();
		FindUICamera();
		// sceneData is only available from Start onward, not in Awake.
		sceneData = MainEngine.TeamSetupSceneData.OnSceneStarted(this);
	}

	public override IEnumerator InitScene()
	{
		yield return null;
		
		// Start opening Options modal...
		yield return LoadModal(ModalId.Options);
		yield return null;
		
		// ... then customize it
		optionsModal = InitLastLoadedModal();
		SystemOptionsModalController optionsController = optionsModal.GetComponent<SystemOptionsModalController>();
		optionsController.ChangeLayout(OptionsModalLayout.WithoutExpedition);
		yield return null;
		
		// then load the store modal
		yield return LoadModal(ModalId.Store);
		yield return null;
		storeModal = InitLastLoadedModal();
		yield return null;
		
		// Runs only after both modals exist.
		teamSetupController.RefreshUI();
		teamSetupController.OnSceneInitialized();
	}

	protected void OnSceneActivated()
	{
	}

	protected void OnSceneDeactivated()
	{
	}
}
