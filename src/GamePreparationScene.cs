/*
 * Scene data and behaviour for the GamePreparation scene. Awake publishes the static instance and
 * caches the controller, and Start registers with the engine's scene data. InitScene then loads
 * the Options and Store modals one at a time, yielding a frame between steps, before it tells the
 * controller that the scene is ready.
 */
using UnityEngine;
using System.Collections;

public class GamePreparationSceneData : BaseSceneData
{
	public static readonly string LoadSceneName = "GamePreparation";
	
	public GamePreparationSceneData(MainEngine engine) : base(engine) { }
	
	public GamePreparationScene GamePreparationScene { get { return (GamePreparationScene)scene; } }
	public override string SceneName { get { return LoadSceneName; } }
}

public class GamePreparationScene : BaseScene
{
	#region Variables
	
	protected static GamePreparationScene localInstance;
	protected SystemGamePreparationController gamePreparationController;
	protected ModalData optionsModal;
	
	#endregion
	
	#region Properties
	
	public static GamePreparationScene Instance { get { return localInstance; } }
	public ModalData OptionsModal { get { return optionsModal; } }
	
	#endregion
	
	#region MonoBehaviour
	
	protected override void Awake()
	{
		base.Awake();
		
		// Set in Awake, so Instance is available before any Start runs.
		localInstance = this;
		gamePreparationController = GetComponent<SystemGamePreparationController>();
	}
	
	protected override void Start()
	{
		base.Start();
		FindUICamera();
		
		sceneData = MainEngine.GamePreparationSceneData.OnSceneStarted(this);
	}
	
	#endregion
	
	#region BaseScene
	
	public override IEnumerator InitScene()
	{
		yield return null;
		
		// Init modals
		yield return LoadModal(ModalId.Options);
		yield return null;
		
		// InitLastLoadedModal takes the modal from the LoadModal just before it, so each load has
		// to finish before the next one starts.
		optionsModal = InitLastLoadedModal();
		SystemOptionsModalController optionsController = optionsModal.GetComponent<SystemOptionsModalController>();
		optionsController.ChangeLayout(OptionsModalLayout.WithExpedition);
		yield return null;
		
		yield return LoadModal(ModalId.Store);
		yield return null;
		
		storeModal = InitLastLoadedModal();
		yield return null;
		
		// Init camera
		gamePreparationController.OnSceneInitialized();
	}
	
	protected void OnSceneActivated()
	{
		
	}
	
	protected void OnSceneDeactivated()
	{
		
	}
	
	#endregion
}
