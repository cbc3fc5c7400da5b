using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-app store's product list, over Google Play billing (GoogleIAB). RequestProducts starts
/// billing on first use and queries the game's products; when the answer arrives, ProductsById
/// holds their store details, IsLoaded turns true and OnProductListRequestCompleted reports
/// (true, null). A failure reports (false, error) and a later RequestProducts tries again.
/// </summary>
public class StoreHelper
{
    // The key the billing service checks purchases with, set for the published app.
    private const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    // The products SystemStoreController offers.
    private static readonly string[] ProductIds = new string[]
    {
        "com.syvilia.macguffinquest.coins1", "com.syvilia.macguffinquest.coins2", "com.syvilia.macguffinquest.coins3",
        "com.syvilia.macguffinquest.coins4", "com.syvilia.macguffinquest.coins5", "com.syvilia.macguffinquest.coins6",
        "com.syvilia.macguffinquest.gems1", "com.syvilia.macguffinquest.gems2", "com.syvilia.macguffinquest.gems3",
        "com.syvilia.macguffinquest.gems4", "com.syvilia.macguffinquest.gems5", "com.syvilia.macguffinquest.gems6",
        "com.syvilia.macguffinquest.knight", "com.syvilia.macguffinquest.archer", "com.syvilia.macguffinquest.wizard",
        "com.syvilia.macguffinquest.coindoubler", "com.syvilia.macguffinquest.combo1", "com.syvilia.macguffinquest.combo2"
    };

    public event Action<bool, string> OnProductListRequestCompleted;

    private readonly Dictionary<string, GoogleSkuInfo> productsById = new Dictionary<string, GoogleSkuInfo>();
    private bool billingStarted;
    private bool billingSupported;
    private bool requestPending;

    public StoreHelper()
    {
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += OnRequestFailed;
        GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += OnRequestFailed;
    }

    public bool IsLoaded { get; private set; }

    public Dictionary<string, GoogleSkuInfo> ProductsById { get { return productsById; } }

    public void RequestProducts()
    {
        if (requestPending)
        {
            return;
        }
        requestPending = true;
        if (billingSupported)
        {
            GoogleIAB.queryInventory(ProductIds);
        }
        else if (!billingStarted)
        {
            billingStarted = true;
            GoogleIAB.init(PublicKey);
        }
    }

    private void OnBillingSupported()
    {
        billingSupported = true;
        if (requestPending)
        {
            GoogleIAB.queryInventory(ProductIds);
        }
    }

    private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        foreach (GoogleSkuInfo sku in skus)
        {
            productsById[sku.productId] = sku;
        }
        IsLoaded = true;
        Complete(true, null);
    }

    private void OnRequestFailed(string error)
    {
        Debug.Log("Store products not loaded: " + error);
        // Billing is started again by the next request.
        billingStarted = billingSupported;
        Complete(false, error);
    }

    private void Complete(bool success, string error)
    {
        requestPending = false;
        if (OnProductListRequestCompleted != null)
        {
            OnProductListRequestCompleted(success, error);
        }
    }
}
