using System.Collections.Generic;
using UnityEngine;

public class SystemStoreController : BaseSystem
{
	public tk2dUIItem backButton;

	public tk2dUIToggleButtonGroup tabGroup;
	public tk2dUIItem tabSpecials;
	public tk2dUIItem tabGems;
	public tk2dUIItem tabCoins;

	public tk2dUIItem buttonRestore;

	public GameObject specialsContainer;
	public GameObject gemsContainer;
	public GameObject coinsContainer;

	// Coins tab
	public tk2dUIItem[] coinsPackButtons;

	// Gems tab
	public tk2dUIItem[] gemsPackButtons;

	// Specials tab
	public tk2dUIItem comboPack1Button;
	public tk2dUIItem comboPack2Button;
	public tk2dUIItem starterPackKnight;
	public tk2dUIItem starterPackArcher;
	public tk2dUIItem starterPackWizard;
	public tk2dUIItem coinDoublerButton;
	public tk2dUIItem freeCurrencyButton;

	public UIButtonHelper coinsLabel;
	public UIButtonHelper gemsLabel;

	public PurchasedBadgeUpdateData coinDoublerPurchasedBadge;

	public GameObject[] hideOnLoading;

	protected ModalData localModal;
	protected Sequence storeAnimations;

	// Connection
	public bool connectionError = false;

	protected string lastPayload = string.Empty;
	protected List<string> orderIds = null;


	protected override void Awake()
	{
		base.Awake();

		storeAnimations = new Sequence(SequenceTimeSource.GameTime);

		localModal = GetComponent<ModalData>();

		coinsContainer.SetActive(false);
		gemsContainer.SetActive(false);
		specialsContainer.SetActive(true);

		orderIds = new List<string>();
	}

	protected override void Start()
	{
		base.Start();

		UpdateCurrencyValues(CurrencyType.Count, false);
	}

	protected override void RegisterDataEvents()
	{
		backButton.OnClick += OnButtonBackClicked;
		buttonRestore.OnClick += OnButtonRestoreClicked;
		tabSpecials.OnClick += OnTabSpecialsClicked;
		tabGems.OnClick += OnTabGemsClicked;
		tabCoins.OnClick += OnTabCoinsClicked;

		foreach (tk2dUIItem button in coinsPackButtons)
		{
			button.OnClickUIItem += OnButtonBuyClicked;
		}

		foreach (tk2dUIItem button in gemsPackButtons)
		{
			button.OnClickUIItem += OnButtonBuyClicked;
		}

		comboPack1Button.OnClickUIItem += OnButtonBuyClicked;
		comboPack2Button.OnClickUIItem += OnButtonBuyClicked;
		starterPackKnight.OnClickUIItem += OnButtonBuyClicked;
		starterPackArcher.OnClickUIItem += OnButtonBuyClicked;
		starterPackWizard.OnClickUIItem += OnButtonBuyClicked;
		coinDoublerButton.OnClickUIItem += OnButtonBuyClicked;
		freeCurrencyButton.OnClick += OnFreeCurrencyClicked;

		localModal.OnOpen += OnOpenModal;

		#if UNITY_ANDROID
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += Android_OnPurchaseCompleteAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent += Android_OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += Android_OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += Android_OnConsumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent += Android_OnConsumePurchaseFailed;
		#endif
	}

	protected override void UnregisterDataEvents()
	{
		backButton.OnClick -= OnButtonBackClicked;
		buttonRestore.OnClick -= OnButtonRestoreClicked;
		tabSpecials.OnClick -= OnTabSpecialsClicked;
		tabGems.OnClick -= OnTabGemsClicked;
		tabCoins.OnClick -= OnTabCoinsClicked;

		foreach (tk2dUIItem button in coinsPackButtons)
		{
			button.OnClickUIItem -= OnButtonBuyClicked;
		}

		foreach (tk2dUIItem button in gemsPackButtons)
		{
			button.OnClickUIItem -= OnButtonBuyClicked;
		}

		comboPack1Button.OnClickUIItem -= OnButtonBuyClicked;
		comboPack2Button.OnClickUIItem -= OnButtonBuyClicked;
		starterPackKnight.OnClickUIItem -= OnButtonBuyClicked;
		starterPackArcher.OnClickUIItem -= OnButtonBuyClicked;
		starterPackWizard.OnClickUIItem -= OnButtonBuyClicked;
		coinDoublerButton.OnClickUIItem -= OnButtonBuyClicked;
		freeCurrencyButton.OnClick -= OnFreeCurrencyClicked;

		localModal.OnOpen -= OnOpenModal;

		#if UNITY_ANDROID
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= Android_OnPurchaseCompleteAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent -= Android_OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= Android_OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= Android_OnConsumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent -= Android_OnConsumePurchaseFailed;
		#endif
	}

	protected void OnOpenModal(ModalData modalData)
	{
		if (!MainEngine.StoreHelper.IsLoaded)
		{
			MainEngine.StoreHelper.OnProductListRequestCompleted += OnProductListRequestCompleted;
			MainEngine.StoreHelper.RequestProducts();

			foreach (GameObject go in hideOnLoading)
			{
				go.SetActive(false);
			}
		}
		else
		{
			UpdateInterface();
		}

		UpdateCurrencyValues(CurrencyType.Count, false);

		if (modalData.openingParam == System.Enum.GetName(typeof(StoreTabs), StoreTabs.SoftCurrency))
			OnTabCoinsClicked();

		if (modalData.openingParam == System.Enum.GetName(typeof(StoreTabs), StoreTabs.HardCurrency))
			OnTabGemsClicked();

		if (modalData.openingParam == System.Enum.GetName(typeof(StoreTabs), StoreTabs.Specials))
			OnTabSpecialsClicked();
	}

	protected void OnButtonBackClicked()
	{
		MainEngine.PlaySoundBack();
		localModal.CloseModal();
	}

	#region Restore Buttons
	
	private void OnButtonRestoreClicked()
	{
	}

	#endregion

	#region Tab Buttons

	private void OnTabCoinsClicked()
	{
		MainEngine.PlaySoundForward();
		coinsContainer.SetActive(true);
		gemsContainer.SetActive(false);
		specialsContainer.SetActive(false);
		tabGroup.SelectedIndex = 2;
	}

	private void OnTabGemsClicked()
	{
		MainEngine.PlaySoundForward();
		coinsContainer.SetActive(false);
		gemsContainer.SetActive(true);
		specialsContainer.SetActive(false);
		tabGroup.SelectedIndex = 1;
	}

	private void OnTabSpecialsClicked()
	{
		MainEngine.PlaySoundForward();
		coinsContainer.SetActive(false);
		gemsContainer.SetActive(false);
		specialsContainer.SetActive(true);
		tabGroup.SelectedIndex = 0;
	}

	#endregion

	protected void OnButtonBuyClicked(tk2dUIItem item)
	{
		MainEngine.PlaySoundForward();

		StoreItemData data = item.GetComponent<StoreItemData>();
		
		if (data != null && data.ProductInfo != null)
		{

#if UNITY_ANDROID

			lastPayload = RandomString.Generate(16);
			GoogleIAB.purchaseProduct(data.ProductInfo.productId, lastPayload);

#endif

			GlobalFlurryManager.SetVar("ProductIdentifier", data.ProductInfo.productId.ToString());
			GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.PurchaseStarted, false, new string[]{ "ProductIdentifier", data.ProductInfo.productId, "StorePointOfEntry", GlobalFlurryManager.GetVar("StorePointOfEntry") });
		}
	}

	protected void OnFreeCurrencyClicked()
	{
		MainEngine.PlaySoundForward();
	}

	protected void UpdateCurrencyValues(CurrencyType type, bool animated = true)
	{
		if (animated)
			MainEngine.PlaySoundBuy();

		switch (type)
		{
			case CurrencyType.Standard:
				if (animated)
				{
					coinsLabel.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), 1.25f, 0.5f);
				}
				else
				{
					coinsLabel.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
				}
				break;

			case CurrencyType.Premium:
				if (animated)
				{
					gemsLabel.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(), 1.25f, 0.5f);
				}
				else
				{
					gemsLabel.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
				}
				break;

			case CurrencyType.Count:
				if (animated)
				{
					coinsLabel.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString(), 1.25f, 0.5f);
					gemsLabel.SetTextWithBounce(MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString(), 1.25f, 0.5f);
				}
				else
				{
					coinsLabel.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard).ToString();
					gemsLabel.Text = MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium).ToString();
				}
				break;
		}
	}

	#region Networking

	private void OnProductListRequestCompleted(bool success, string error)
	{
		MainEngine.StoreHelper.OnProductListRequestCompleted -= OnProductListRequestCompleted;
		
		if (success)
		{
			UpdateInterface();
			foreach (GameObject go in hideOnLoading)
			{
				go.SetActive(true);
			}
		}
		else
		{
			NativeDialogs.Instance.ShowMessageBox(LocalizationManager.String("store_error_title"), LocalizationManager.String("store_error_message"), new string[]{ LocalizationManager.String("ok").ToUpper() }, true, null);
			localModal.CloseModal();
		}
	}

	#endregion

	// APPLY PURCHASES

	protected void ApplyPurchase(string id)
	{
		switch (id)
		{
			// IAP

			case "com.syvilia.macguffinquest.coins1":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.coins1"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			case "com.syvilia.macguffinquest.coins2":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.coins2"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			case "com.syvilia.macguffinquest.coins3":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.coins3"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			case "com.syvilia.macguffinquest.coins4":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.coins4"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			case "com.syvilia.macguffinquest.coins5":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.coins5"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			case "com.syvilia.macguffinquest.coins6":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.coins6"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			
			case "com.syvilia.macguffinquest.gems1":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.gems1"]);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;
			case "com.syvilia.macguffinquest.gems2":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.gems2"]);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;
			case "com.syvilia.macguffinquest.gems3":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.gems3"]);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;
			case "com.syvilia.macguffinquest.gems4":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.gems4"]);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;
			case "com.syvilia.macguffinquest.gems5":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.gems5"]);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;
			case "com.syvilia.macguffinquest.gems6":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.gems6"]);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;

			// SPECIALS

			case "com.syvilia.macguffinquest.knight":
				MainEngine.PlayerProgress.CollectedMacGuffin(100);
				MainEngine.PlayerProgress.CollectedMacGuffin(100);
				MainEngine.PlayerProgress.CollectedMacGuffin(200);
				MainEngine.PlayerProgress.Save();
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.knight"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			case "com.syvilia.macguffinquest.archer":
				MainEngine.PlayerProgress.CollectedMacGuffin(101);
				MainEngine.PlayerProgress.CollectedMacGuffin(101);
				MainEngine.PlayerProgress.CollectedMacGuffin(201);
				MainEngine.PlayerProgress.Save();
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.archer"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;
			case "com.syvilia.macguffinquest.wizard":
				MainEngine.PlayerProgress.CollectedMacGuffin(102);
				MainEngine.PlayerProgress.CollectedMacGuffin(102);
				MainEngine.PlayerProgress.CollectedMacGuffin(202);
				MainEngine.PlayerProgress.Save();
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.wizard"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				break;

			case "com.syvilia.macguffinquest.coindoubler":
				MainEngine.CurrencyManager.HasDoubleCoins = true;
				MainEngine.CurrencyManager.SkipAds = true;
				MainEngine.CurrencyManager.SaveValues();
				coinDoublerPurchasedBadge.UpdatePurchaseStatus();
				break;

			// COMBO PACKS

			case "com.syvilia.macguffinquest.combo1":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.combo1"]);
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.combo1"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;
			case "com.syvilia.macguffinquest.combo2":
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Standard, MainEngine.Prices.CoinValues["com.syvilia.macguffinquest.combo2"]);
				MainEngine.CurrencyManager.AddCurrency(CurrencyType.Premium, MainEngine.Prices.GemValues["com.syvilia.macguffinquest.combo2"]);
				UpdateCurrencyValues(CurrencyType.Standard, true);
				UpdateCurrencyValues(CurrencyType.Premium, true);
				break;
		}
	}

	// UTILITY

	private void UpdateInterface()
	{

#region Coins Packs

		coinsPackButtons[0].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.coins1"]);
		coinsPackButtons[1].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.coins2"]);
		coinsPackButtons[2].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.coins3"]);
		coinsPackButtons[3].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.coins4"]);
		coinsPackButtons[4].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.coins5"]);
		coinsPackButtons[5].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.coins6"]);

#endregion

#region Gems Packs

		gemsPackButtons[0].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.gems1"]);
		gemsPackButtons[1].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.gems2"]);
		gemsPackButtons[2].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.gems3"]);
		gemsPackButtons[3].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.gems4"]);
		gemsPackButtons[4].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.gems5"]);
		gemsPackButtons[5].GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.gems6"]);

#endregion

#region Specials

		starterPackKnight.GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.knight"]);
		starterPackArcher.GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.archer"]);
		starterPackWizard.GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.wizard"]);
		coinDoublerButton.GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.coindoubler"]);

#endregion

#region Combo Packs

		comboPack1Button.GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.combo1"]);
		comboPack2Button.GetComponent<StoreItemData>().UpdateInterface(MainEngine.StoreHelper.ProductsById["com.syvilia.macguffinquest.combo2"]);

#endregion

		connectionError = false;
	}

	#region GoogleIAB

	protected void Android_OnPurchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{
		// Must be implemented... leave empty. No need to give feedback to the user.
	}

	protected void Android_OnPurchaseSucceeded(GooglePurchase purchase)
	{
		if (orderIds.Contains(purchase.orderId))
			return;

		if (purchase.developerPayload != lastPayload)
			return;

		orderIds.Add(purchase.orderId);

		if (purchase.productId == "com.syvilia.macguffinquest.coindoubler")
		{
			ApplyPurchase(purchase.productId);
		}
		else
		{
			GoogleIAB.consumeProduct(purchase.productId);
		}
	}

	protected void Android_OnPurchaseFailed(string error)
	{
	}

	protected void Android_OnConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		ApplyPurchase(purchase.productId);
	}

	protected void Android_OnConsumePurchaseFailed(string error)
	{
	}

	#endregion

	protected void Update()
	{
		storeAnimations.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnButtonBackClicked();
		}
	}
}
