// Helper of the stand-ins (not a product): runs their answers on the next frame, as the native plug-ins
// answer asynchronously; a hidden component's Update does it.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class NextFrame : MonoBehaviour
{
	private static readonly List<Action> pending = new List<Action>();
	private static NextFrame runner;

	/// <summary>Queues an answer for the next Update of the hidden runner object (made on first use).</summary>
	public static void Post(Action answer)
	{
		if (runner == null)
		{
			// A new runner means a new world (e.g. a test reset the engine): older answers are dropped.
			pending.Clear();
			GameObject go = new GameObject("StandInAnswers");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<NextFrame>();
		}
		pending.Add(answer);
	}

	private void Update()
	{
		if (pending.Count == 0) return;
		Action[] answers = pending.ToArray();
		pending.Clear();
		foreach (Action answer in answers) answer();
	}
}
