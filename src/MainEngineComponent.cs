/*
 * MonoBehaviour on the Engine prefab that supplies startup settings to MainEngine and runs
 * callbacks queued for the next frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


[RequireComponent(typeof(AkGlobalSoundEngineInitializer))]
[RequireComponent(typeof(AkGlobalSoundEngineTerminator))]
[RequireComponent(typeof(tk2dUIManager))]
public class MainEngineComponent : BaseComponent
{
	public int targetFrameRate;
	public string playerIOGameID;
	public string playerIOConnectionID;
	
	#region Mono Methods
	protected List<System.Action> frameStartCallbacks;
	
	protected void Awake()
	{ 
		frameStartCallbacks = new List<System.Action>();
	}
	
	public void AddFrameStartCallbacks( System.Action callback )
	{
		frameStartCallbacks.Add( callback );
	}
	
	protected IEnumerator OnApplicationPause( bool pauseStatus )
	{
		yield return null;
	}
	
	/// <summary>
	/// Runs each queued non-null callback once and then clears the list. A callback added while the
	/// loop runs is still called in the same pass, because Count is read on every iteration.
	/// </summary>
	protected void Update()
	{
		for(int i = 0; i < frameStartCallbacks.Count; i++)
		{
			if( frameStartCallbacks[i] != null )
			{
				frameStartCallbacks[i]();
			}
		}
		
		frameStartCallbacks.Clear();		

	}

	protected void OnApplicationQuit()
	{
		//Just to be sure
		PlayerPrefs.Save();
	}
	#endregion
}
