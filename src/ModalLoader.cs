using UnityEngine;

public class ModalLoader : BaseComponent
{
	[SerializeField]
	protected ModalId modalId;
	
	[SerializeField]
	protected ModalData modal;
	
	[SerializeField]
	protected Camera testUICamera;
	
	/// <summary>
	/// When we are instantiating a modal in a scene that's not the game (e.g testing in main menu), this prefab will be loaded instead and all of it's content
	/// </summary>
	[SerializeField]
	protected string testSceneNameToLoad;
	
	/// <summary>
	/// Unknown IDs log an error and fall back to the enum name as the scene name.
	/// </summary>
	public static string GetSceneNameFor( ModalId modalId )
	{
		switch(modalId)
		{
			case ModalId.Store:
			{
				return "Store";
			}
			case ModalId.Options:
			{
				return "OptionsModal";
			}
			default:
			{
				Debug.LogError( "Missing scene name for modal "+modalId );
				return modalId.ToString();
			}
			
		}
	}
	
	public ModalData Modal
	{
		get{ return modal; }
	}
	
    /// <summary>
    /// Without an initialized engine, the modal scene was opened on its own. It removes itself and
    /// loads the configured test scene. In game, the test camera is destroyed so only the game's UI
    /// camera renders.
    /// </summary>
    protected void Awake()
    {
		if(!MainEngine.IsInitialized)
		{
			Destroy( LocalGameObject );
			
			Application.LoadLevelAsync( testSceneNameToLoad );
		}
		else if(testUICamera != null)
		{
			Destroy(testUICamera.gameObject);
		}
	}
	
	/// <summary>
	/// Registers this modal so FindParentScene maps its UI root to NextModalParent.
	/// </summary>
	protected void Start()
	{
		MainEngine.OnModalLoaded( this );
	}
}
