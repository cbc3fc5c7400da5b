/*
 * Keeps an in-memory balance for each CurrencyType plus two purchase flags, and persists them all
 * to PlayerPrefs. The constructor sizes the array and loads saved values, falling back to defaults
 * for missing keys. AddCurrency and a successful SpendCurrency write the whole state back after
 * each change.
 */
using UnityEngine;

public class CurrencyManager
{
	protected int[] currencies;
	/// <summary>
	/// LoadValues reads this by CurrencyType index when a key is missing, so it needs one entry for
	/// every type below Count.
	/// </summary>
	protected int[] defaultValues = new int[] {200, 35};
	
	public CurrencyManager()
	{
		currencies = new int[(int)CurrencyType.Count];
		LoadValues();
	}
	
	public bool HasDoubleCoins { get; set; }
	
	public bool SkipAds { get; set; }
	
	#region Finder And Updater
	
	public void AddCurrency(CurrencyType type, int amount)
	{
		currencies[(int)type] += amount;
		SaveValues();
	}
	
	public bool SpendCurrency(CurrencyType type, int amount)
	{
		// A failed spend leaves the balance alone and skips saving: with 35 held, spending 30
		// leaves 5, while spending 40 returns false.
		bool hasFunds = currencies[(int)type] >= amount;
		
		if (hasFunds)
		{
			currencies[(int)type] -= amount;
			SaveValues();
		}
		
		return hasFunds;
	}
	
	public int GetCurrencyValue(CurrencyType type)
	{
		// Count is the array length, not a currency, so it returns -1 instead of being used as an
		// index.
		if (type != CurrencyType.Count)
		{
			return currencies[(int)type];
		}
		else
		{
			Debug.LogError("Not a valid currency type");
			return -1;
		}
	}
	
	#endregion
	
	#region Save And Load
	
	public void SaveValues()
	{		
		for (int index = 0 ; index < (int)CurrencyType.Count ; index++)
		{
			PlayerPrefs.SetInt(((CurrencyType)index).ToString(), currencies[index]);
		}

		PlayerPrefs.SetInt("DoubleCoins", HasDoubleCoins ? 1 : 0);
		PlayerPrefs.SetInt("SkipAds", SkipAds ? 1 : 0);
		
		PlayerPrefs.Save();
	}
	
	public void LoadValues()
	{
		for (int index = 0 ; index < (int)CurrencyType.Count ; index++)
		{
			string key = ((CurrencyType)index).ToString();
			currencies[index] = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : defaultValues[index];
		}

		// Any stored nonzero value reads as true; a missing key or 0 reads as false.
		HasDoubleCoins = PlayerPrefs.HasKey("DoubleCoins") ? (PlayerPrefs.GetInt("DoubleCoins") == 0 ? false : true) : false;
		SkipAds = PlayerPrefs.HasKey("SkipAds") ? (PlayerPrefs.GetInt("SkipAds") == 0 ? false : true) : false;
	}
	
	#endregion
}
