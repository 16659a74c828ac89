// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB): there is no Play Store here, so it answers unpaid.
// Billing is supported, the inventory holds the asked products with no purchases, and every purchase fails
// (a purchase succeeds only after a test's own call to succeedNextPurchase). Its answers come as GoogleIABManager's
// events on a later frame, never inside the call.
using UnityEngine;
using System.Collections.Generic;

public static class GoogleIAB
{
	static bool _succeedNextPurchase;

	public static void init(string publicKey)
	{
		GoogleIABManager.Queue(GoogleIABManager.RaiseBillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			products.Add(new GoogleSkuInfo { productId = sku, title = sku, description = string.Empty, price = "-" });
		}
		GoogleIABManager.Queue(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), products));
	}

	public static void purchaseProduct(string sku)
	{
		if (!_succeedNextPurchase)
		{
			GoogleIABManager.Queue(() => GoogleIABManager.RaisePurchaseFailed("Unable to buy item (response: 3:Billing Unavailable)"));
			return;
		}
		_succeedNextPurchase = false;
		GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		GoogleIABManager.Queue(() => GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.ToString(), string.Empty));
		GoogleIABManager.Queue(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		GoogleIABManager.Queue(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
	}

	// Test hook, called by tests only: the next purchase succeeds (awaiting verification, then succeeded)
	public static void succeedNextPurchase()
	{
		_succeedNextPurchase = true;
	}
}
