/*
 * Lazily creates one shared instance that loads a JSON string table for the device's system
 * language from Resources, using English when that language has no file. The static String method
 * looks up ids in that table.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Runtime.CompilerServices;

public class LocalizationManager
{
	private static LocalizationManager localizationManager;
	protected SystemLanguage currentLanguage;
	protected JSONNode strings;
	
	private LocalizationManager()
	{
		currentLanguage = Application.systemLanguage;
		Debug.Log(currentLanguage);
		Load();
	}
	
	public SystemLanguage CurrentLanguage { get { return currentLanguage; } }
	public static LocalizationManager Instance {
		get {
			if(localizationManager == null)
			{
				localizationManager = new LocalizationManager();
				
			}
			
			return localizationManager;
		}
	}
	
	private void Load()
	{
		// Resource names are Strings- followed by the SystemLanguage enum name, e.g.
		// Strings-French.
		TextAsset file = Resources.Load("Strings-" + currentLanguage) as TextAsset;
		
		// Default to English if language is not supported
		if(file == null)
		{
			file = Resources.Load("Strings-" + SystemLanguage.English) as TextAsset;
		}

		strings = JSON.Parse(file.text);
	}
	
	public static string String(string id)
	{
		if (Instance.strings[id] != null) 
		{
			return Instance.strings[id].Value;
		}
		else
		{
			// An unknown id returns a visible marker with the id in upper case instead of null.
			return "[ID:'" +  id.ToUpper() + "' UNKNOWN]";
		}
	}
}
