// Stand-in for Prime31's Google Play billing plug-in (GoogleIABManager): the billing events, raised on a later
// frame by a behaviour created on demand, whose Update delivers what GoogleIAB queued.
using UnityEngine;
using System;
using System.Collections.Generic;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// This stub never raises three of these events: billing not supported, inventory query failed
	/// and consume failed. Prime31's manager raises them when the store reports such a failure.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager _instance;
	List<Action> _events = new List<Action>();
	List<int> _frames = new List<int>();

	internal static void Queue(Action raise)
	{
		if (!_instance) _instance = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
		_instance._events.Add(raise);
		_instance._frames.Add(Engine.frameCount);
	}

	void Update()
	{
		while (_events.Count > 0 && _frames[0] < Engine.frameCount)
		{
			Action raise = _events[0];
			_events.RemoveAt(0);
			_frames.RemoveAt(0);
			raise();
		}
	}

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
	}
}
