// Stand-in for the Google Play billing plug-in (GoogleIAB): answers unpaid, on the next frame, through
// GoogleIABManager's events. Only a test's own GoogleIABManager.CompletePurchaseForTest completes a purchase.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GoogleIAB
{
	/// <summary>
	/// Store details a test or the player registers per product id; queryInventory answers with these,
	/// else with a plain entry (title = id, empty description and price). Nothing is invented per product.
	/// </summary>
	public static readonly Dictionary<string, GoogleSkuInfo> SkuDetails = new Dictionary<string, GoogleSkuInfo>();

	/// <summary>Every purchaseProduct call in order: product id and developer payload (for tests).</summary>
	public static readonly List<(string ProductId, string DeveloperPayload)> PurchaseRequests = new List<(string ProductId, string DeveloperPayload)>();

	/// <summary>Set by a test for a device without billing: init and queryInventory then answer with their failure events.</summary>
	public static bool Unavailable;

	/// <summary>Purchases completed by a test and not consumed yet.</summary>
	internal static readonly List<GooglePurchase> Owned = new List<GooglePurchase>();

	/// <summary>Billing is "supported" (the stand-in answers), raised on the next frame.</summary>
	public static void init(string publicKey)
	{
		Debug.Log("[GoogleIAB] init");
		if (Unavailable) NextFrame.Post(() => GoogleIABManager.RaiseBillingNotSupported("Billing service unavailable"));
		else NextFrame.Post(GoogleIABManager.RaiseBillingSupported);
	}

	/// <summary>Answers with one GoogleSkuInfo per id asked and the owned purchases (only test-completed ones).</summary>
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> infos = (skus ?? new string[0]).Select(id => SkuDetails.ContainsKey(id) ? SkuDetails[id] : new GoogleSkuInfo(id, id, "", "")).ToList();
		List<GooglePurchase> owned = new List<GooglePurchase>(Owned);
		Debug.Log("[GoogleIAB] queryInventory (" + infos.Count + " products)");
		if (Unavailable) { NextFrame.Post(() => GoogleIABManager.RaiseQueryInventoryFailed("Billing service unavailable")); return; }
		NextFrame.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(owned, infos));
	}

	/// <summary>No payment service: answered with purchaseFailedEvent on the next frame.</summary>
	public static void purchaseProduct(string sku, string developerPayload)
	{
		PurchaseRequests.Add((sku, developerPayload));
		Debug.Log("[GoogleIAB] purchaseProduct " + sku + ": not paid");
		NextFrame.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " failed: no billing service in this build"));
	}

	/// <summary>Consumes a purchase the test completed; anything else fails.</summary>
	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = Owned.FirstOrDefault(p => p.productId == sku);
		if (purchase != null) Owned.Remove(purchase);
		Debug.Log("[GoogleIAB] consumeProduct " + sku + (purchase != null ? "" : ": not owned"));
		NextFrame.Post(() =>
		{
			if (purchase != null) GoogleIABManager.RaiseConsumeSucceeded(purchase);
			else GoogleIABManager.RaiseConsumeFailed("Product " + sku + " is not owned");
		});
	}

	/// <summary>Forgets requests, owned purchases, registered details and Unavailable (for tests).</summary>
	public static void Reset()
	{
		Unavailable = false;
		SkuDetails.Clear();
		PurchaseRequests.Clear();
		Owned.Clear();
	}
}
