using UnityEngine;

/// <summary>
/// Unlocks the item of a locked equipment row: the unlock button spends the required MacGuffins;
/// the buy button asks (OnTryUnlockWithGems) to cover the one missing MacGuffin with gems, which
/// UnlockWithGems then pays. Both add the item to the unlocked equipment and raise OnUnlocked.
/// </summary>
[RequireComponent(typeof(UnlockItemData))]
[RequireComponent(typeof(ItemPanelData))]
public class SystemUnlockItem : BaseSystem
{
	public event System.Action<ItemPanelData> OnUnlocked;
	public event System.Action<SystemUnlockItem> OnTryUnlockWithGems;

	protected UnlockItemData unlockData;
	protected ItemPanelData panelData;
	protected tk2dUIItem unlockButton;
	protected tk2dUIItem buyUnlockButton;

	public EquipmentData Equipment
	{
		get { return unlockData.EquipementData; }
	}

	protected override void Awake()
	{
		base.Awake();
		unlockData = GetComponent<UnlockItemData>();
		panelData = GetComponent<ItemPanelData>();
		unlockButton = unlockData.unlock.GetComponent<tk2dUIItem>();
		buyUnlockButton = unlockData.buyUnlock.GetComponent<tk2dUIItem>();
	}

	protected override void RegisterDataEvents()
	{
		base.RegisterDataEvents();
		unlockButton.OnClick += OnUnlockClicked;
		buyUnlockButton.OnClick += OnBuyUnlockClicked;
	}

	protected override void UnregisterDataEvents()
	{
		unlockButton.OnClick -= OnUnlockClicked;
		buyUnlockButton.OnClick -= OnBuyUnlockClicked;
		base.UnregisterDataEvents();
	}

	protected void OnUnlockClicked()
	{
		if (!unlockData.CanUnlock())
		{
			return;
		}
		unlockData.PayUnlockCost();
		Unlock();
	}

	protected void OnBuyUnlockClicked()
	{
		if (unlockData.CanUnlockWithGems() && OnTryUnlockWithGems != null)
		{
			OnTryUnlockWithGems(this);
		}
	}

	/// <summary>
	/// Spends the owned MacGuffins and the gem price of the missing one (Prices.MacGuffins by its
	/// tier), then unlocks. Refused when a MacGuffin is still missing or gems are short.
	/// </summary>
	public void UnlockWithGems()
	{
		if (!unlockData.CanUnlockWithGems())
		{
			return;
		}

		int price = MainEngine.Prices.MacGuffins[MainEngine.MacGuffins.GetMacGuffin(unlockData.missingMacGuffinId).tier - 1];
		if (MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium) < price)
		{
			return;
		}

		unlockData.PayUnlockCost(true);
		Unlock();
	}

	protected void Unlock()
	{
		MainEngine.PlayerProgress.UnlockedEquipment.Add(Equipment.uid);
		// Refreshes the row as unlocked, which also hides the unlock buttons.
		panelData.SetEquipmentData(Equipment);

		if (OnUnlocked != null)
		{
			OnUnlocked(panelData);
		}
	}
}
