// Stand-in for the native dialogs plug-in (NativeDialogs): a message box is recorded and logged, and answered
// at once as if its first button were pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeDialogs
{
	private static NativeDialogs instance;
	public static NativeDialogs Instance { get { return instance ?? (instance = new NativeDialogs()); } }

	/// <summary>Every message box shown, in order (for tests).</summary>
	public readonly List<(string Title, string Message, string[] Buttons)> Shown = new List<(string Title, string Message, string[] Buttons)>();

	/// <summary>Shows nothing; the callback, when given, gets button index 0.</summary>
	public void ShowMessageBox(string title, string message, string[] buttons, bool cancelable, Action<int> onClosed)
	{
		Shown.Add((title, message, buttons));
		Debug.Log("[NativeDialogs] " + title + ": " + message + (buttons != null ? " [" + string.Join("|", buttons) + "]" : ""));
		if (onClosed != null) onClosed(0);
	}
}
