/*
 * Scene data and behaviour for the Help scene. Awake publishes the static instance, Start
 * registers with the engine, and InitScene only yields a single frame.
 */
using UnityEngine;
using System.Collections;

public class HelpSceneData : BaseSceneData
{
	public static string LoadSceneName = "Help";
	
	public HelpSceneData (MainEngine engine) : base(engine) {  	}
	
	public HelpScene HelpScene { get { return (HelpScene)scene; } }
	public override string SceneName { get { return LoadSceneName; } }
}

public class HelpScene : BaseScene
{
	#region Variables
	
	protected static HelpScene localInstance;
	
	#endregion
	
	#region Properties
	
	public HelpSceneData SceneData
	{
		get
		{
			return (HelpSceneData)sceneData;
		}
	}
	
	public static HelpScene Instance
	{
		get
		{
			return localInstance;
		}
	}
	
	#endregion
	
	#region MonoBehaviour

	/// <summary>
    /// Awake this instance.
    /// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// Set in Awake, so Instance works before Start.
		localInstance = this;
	}
	
	protected override void Start()
	{
		base.Start();
		FindUICamera();
		
		// The returned data is stored in sceneData and exposed, cast, through SceneData.
		sceneData = MainEngine.HelpSceneData.OnSceneStarted(this);
	}
	
	#endregion
	
	#region BaseScene
	
	public override IEnumerator InitScene()
	{
		yield return null;
	}
	
	protected void OnSceneActivated()
	{
		
	}
	
	protected void OnSceneDeactivated()
	{
		
	}
	
	#endregion	
}
