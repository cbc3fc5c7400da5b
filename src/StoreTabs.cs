/// <summary>
/// Store tabs. BaseScene.OpenStoreModal passes the name as the store modal's opening parameter, and
/// SystemStoreController selects the tab by comparing it with Enum.GetName.
/// </summary>
public enum StoreTabs
{
	Specials,
	HardCurrency,
	SoftCurrency
}
