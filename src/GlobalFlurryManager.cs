/*
 * Starts and ends analytics sessions through FlurryAndroid as the app launches, pauses, resumes,
 * quits or loses this component. Static wrappers forward user ids, events and timed events to it,
 * and a string store holds metric variables. Awake must run before GetVar or SetVar, since it
 * creates that store, and a later Awake replaces it with an empty one.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalFlurryManager : MonoBehaviour
{
	private static Dictionary<string, string> metricVars;
	
	private static GlobalFlurryManager instance;
	public static GlobalFlurryManager Instance { get { return instance; } }
	/// <summary>
	/// Unity's overloaded == makes this true before any Awake and after the component is destroyed.
	/// </summary>
	public static bool IsDestroyed { get { return instance == null; } }
		
	public static string GetVar(string varName)
	{
		string results = string.Empty;
		// A missing name gives an empty string.
		if(metricVars.TryGetValue(varName, out results))
			return results;
		return string.Empty;
	}
	public static void SetVar(string varName, string varValue)
	{
		metricVars[varName] = varValue;
	}
	
	protected void Awake()
	{
		instance = this;
		metricVars = new Dictionary<string, string>();
        // The dev-mode flag chooses which key starts the session.
        FlurryAndroid.onStartSession(MainEngine.IsDevModeEnabled ? "YOUR_FLURRY_DEV_API_KEY" :  "YOUR_FLURRY_API_KEY", true, true);
	}
	
	private void OnApplicationPause(bool pause)
	{
		if (!pause)
        {
			FlurryAndroid.onStartSession(MainEngine.IsDevModeEnabled ? "YOUR_FLURRY_DEV_API_KEY" :  "YOUR_FLURRY_API_KEY", true, true);
		}
		else
		{
			FlurryAndroid.onEndSession();
		}
	}
	
	void OnApplicationQuit()
	{
        FlurryAndroid.onEndSession();
	}
	
	protected void OnDestroy()
	{
        FlurryAndroid.onEndSession();
	}
	
	#region Flurry Analytics
	public static void SetUserID(string id)
	{
		FlurryAndroid.setUserID(id);
	}
	
	/// <summary>
	/// Logs an event with no parameters and sets timed if given
	/// </summary>
	public static void logEvent(string eventName, bool isTimed = false)
	{
        FlurryAndroid.logEvent(eventName, isTimed);
	}
	
	public static void logEventWithParameters(string eventName, bool isTimed, Dictionary<string, string> parameters)
	{	
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}
	
	public static void endTimedEvent( string eventName )
	{
		FlurryAndroid.endTimedEvent(eventName);
	}
	
	public static void endTimedEvent( string eventName, Dictionary<string,string> parameters )
	{
		FlurryAndroid.endTimedEvent(eventName);
	}
	
	public static void logEventWithParameters(string eventID, bool isTimed, params string[] param)
	{
		Dictionary<string, string> newParams = new Dictionary<string, string>();
		
		// Reads alternating names and values: ("hero", "Archer", "gold", null) yields only
		// hero=Archer, since a pair with a null drops out.
		for (int i = 0; i < param.Length; i += 2)
		{
			if (param[i] != null && param[i + 1] != null)
			{
				newParams.Add(param[i], param[i + 1]);
			}
		}
		
		logEventWithParameters(eventID, isTimed, newParams);
	}
	
	#endregion
	
}
