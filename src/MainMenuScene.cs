/*
 * Main menu scene component that registers itself as the static instance and links to its scene
 * data once it starts.
 */
using UnityEngine;
using System.Collections;

public class MainMenuScene : BaseScene
{
	public MainMenuScene()
	{
	}
	
	public MainMenuSceneData SceneData
	{
		get{ return (MainMenuSceneData)sceneData; }
	}
	
	protected static MainMenuScene localInstance;
	public static MainMenuScene Instance
	{
		get{ return localInstance; }
	}
	
	
	protected override void Awake()
	{
		// Set before base.Awake. The engine's startup coroutine reads this flag to decide whether
		// to check for online configuration.
		MainEngine.CheckForOnlineUpdates = true;
		
		base.Awake();
		
		localInstance = this;
	}
	
	protected override void Start()
	{
		base.Start();
		
		FindUICamera();
		
		sceneData = MainEngine.MainMenuSceneData.OnSceneStarted( this );
	}
	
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

}
