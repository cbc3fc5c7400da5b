/// <summary>
/// The two currencies. The values index CurrencyManager's balances, and the names are their
/// PlayerPrefs keys. Count is the number of currencies; callers also pass it to mean "both".
/// </summary>
public enum CurrencyType
{
    Standard = 0,   // coins, the soft currency
    Premium = 1,    // gems, the hard currency
    Count = 2
}
