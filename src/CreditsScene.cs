/*
 * Drives the credits screen. Awake publishes this object through the static Instance. Start
 * locates the UI camera and registers the scene with the engine's credits scene data, whose
 * returned object SceneData casts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreditsScene : BaseScene
{
	protected static CreditsScene localInstance;
	protected ModalData optionsModal;

	public CreditsScene()
	{

	}

	/*
	 * Public members
	 */
	public ModalData OptionsModal { get { return optionsModal; } }
	public CreditsSceneData SceneData { get { return (CreditsSceneData)sceneData; } }
	public static CreditsScene Instance { get { return localInstance; } }

	/*
	 * Protected members
	 */
	protected override void Awake()
	{
		base.Awake();
		localInstance = this;
	}

	protected override void Start()
	{
		base.Start();
		FindUICamera();
		sceneData = MainEngine.CreditsSceneData.OnSceneStarted( this );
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
