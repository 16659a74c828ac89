/*
 * Runs the store on Google Play billing through the GoogleIAB plugin. Start initializes the plugin
 * and subscribes handlers to GoogleIABManager events, and Stop removes them. Once billing is
 * confirmed, products are queried. The inventory callback consumes owned consumables, re-enables
 * an owned coin doubler, fills _products and marks loading done. BuyProduct starts a purchase.
 * purchaseSucceededEvent then credits coins or pearls, consumes the item, saves stats and moves
 * the buy state from Buying to Done.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreManagerGooglePlay : StoreManager
{
	#region iab public key

	// no obfuscation. You MUST provide a public key.
	private const string ZALMEVEL_SMALLFRY_IAB_PUBLICKEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	#endregion

	/// <summary>
	/// Stays false until billingSupportedEvent fires. CanMakePayments returns it directly.
	/// </summary>
	private bool canMakePayments=false;

	private static Dictionary<string, int> cp = new Dictionary<string, int>() 
	{
		{Products.coins_small ,2000},
		{Products.coins_medium ,12000},
		{Products.coins_big ,30000},
		{Products.coins_huge ,100000}
	};
	private static Dictionary<string, int> cq = new Dictionary<string, int>() 
	{
		{Products.pearls_small ,10},
		{Products.pearls_medium ,60},
		{Products.pearls_big ,150},
		{Products.pearls_huge ,500}
	};

	public StoreManagerGooglePlay()
	{
		// Purchases are reported as available from construction, before the plugin has said
		// whether billing is supported.
		_areInAppPurchaseAvailable = true;
		_storeLoadState = StoreLoadStates.None;
	}

	#region Store API
	
	public override void Start()
	{
		Debug.Log("GoogleIAB - initializing");
		
		GoogleIAB.init( ZALMEVEL_SMALLFRY_IAB_PUBLICKEY );
		
		// Each += adds another handler, so calling Start twice without Stop would make every event
		// run its handler twice. Stop removes the same nine handlers.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
	}
	
	void billingSupportedEvent()
	{
		canMakePayments = true;
		
		// Product loading begins only here, once billing support is confirmed.
		StoreManager.instance.LoadProducts();
	}
	
	void billingNotSupportedEvent( string errorMessage )
	{
		Debug.Log( "GoogleIAB - billingNotSupportedEvent: " + errorMessage );
		
		canMakePayments = false;
	}
	
	public override void Stop()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
	}
	
	public override void LoadProducts()
	{	
		// The list stays empty while the state is Loading, until queryInventorySucceededEvent
		// refills it.
		_products.Clear();
		
		_storeLoadState=StoreLoadStates.Loading;
		// Nine SKUs, one per Products constant: coins and pearls alternate by size, with the coin
		// doubler last.
		string[] skus = new string[]{Products.coins_small, Products.pearls_small, Products.coins_medium, Products.pearls_medium, Products.coins_big, Products.pearls_big, Products.coins_huge, Products.pearls_huge, Products.coin_doubler};
		// The result arrives later through queryInventorySucceededEvent or
		// queryInventoryFailedEvent.
		GoogleIAB.queryInventory( skus );
	}
	
	public override void BuyProduct(string productId)
	{
		// When the doubler is already enabled, the success message is queued at once. The lookup
		// below still decides whether a purchase request is sent.
		if(productId == Products.coin_doubler && Settings.instance.coinDoublerEnabled){
			MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Coin_Doubler", 0.6f, 3f);
		}
		
		// Only ids that GetProduct finds are bought. For any other id, nothing is sent and the buy
		// state is left unchanged.
		Product p = StoreManager.instance.GetProduct( productId );
		if(p != null)
		{
			SetBuyState(StoreBuyStates.Buying);
			// The outcome arrives later through purchaseSucceededEvent or purchaseFailedEvent.
			GoogleIAB.purchaseProduct( p.productId );
		}
	}
	
	public override void RestorePurchases()
	{
	}
	
	public override bool CanMakePayments()
	{
		return( canMakePayments );
	}
	
	#endregion

	#region Google Play Events
	
	void queryInventorySucceededEvent( List<GooglePurchase> currentPurchases, List<GoogleSkuInfo> productList )
	{
		Debug.Log( "GoogleIAB -queryInventorySucceededEvent. total products received: " + productList.Count );
		Debug.Log( "GoogleIAB -queryInventorySucceededEvent. total products owned by user: " + currentPurchases.Count );
		foreach(GooglePurchase gp in currentPurchases) {
			Debug.Log("GoogleIAB - User owns item with sku: " + gp.productId);
			// Only entries in the Purchased state are acted on. The doubler is re-enabled on each
			// load, and any other owned SKU is consumed so it can be bought again. Consuming here
			// does not credit any balance.
			if(gp.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				switch(gp.productId) {
					case Products.coin_doubler: {
						Settings.instance.coinDoublerEnabled = true;
						break;
					}
					default: {
						GoogleIAB.consumeProduct( gp.productId );
						break;
					}
				}
			}
		}
		foreach(GoogleSkuInfo gsi in productList) {
			Product p = new Product();
            
			p.productId						= gsi.productId;
	        p.title							= gsi.title;
	        p.description					= gsi.description;
	        p.price							= gsi.price;
	        // formattedPrice copies the raw price string, and currencySymbol and currencyCode stay
	        // null.
	        p.formattedPrice				= gsi.price;
	        
			// Equivalent to "doubler not enabled, or this is not the doubler". The first loop runs
			// before this one, so a doubler owned in this same response is already hidden from the
			// list.
			if(!Settings.instance.coinDoublerEnabled || (Settings.instance.coinDoublerEnabled && !gsi.productId.Equals(Products.coin_doubler))) {
           		_products.Add( p );
			}
			
			Debug.Log( gsi.ToString() + "\n" );
		}
		// Set to Done even when productList is empty.
		_storeLoadState = StoreLoadStates.Done;
	}
	
	void queryInventoryFailedEvent( string errorMessage )
	{
		Debug.Log( "GoogleIAB - queryInventoryFailedEvent:" + errorMessage );
		_storeLoadState=StoreLoadStates.Error;
	}
	
	void productListRequestFailed( string errorMessage )
	{
		Debug.Log( "GoogleIAB - productListRequestFailed: " + errorMessage );
		_storeLoadState=StoreLoadStates.Error;
	}
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		// Consume results are only logged. Balances are credited in purchaseSucceededEvent, before
		// the consume finishes.
		Debug.Log( "GoogleIAB - consumePurchaseSucceededEvent (" + purchase.productId + ")" );
	}
	
	void consumePurchaseFailedEvent( string errorMessage )
	{
		Debug.Log( "GoogleIAB - consumePurchaseFailedEvent: " + errorMessage );
	}
	
	void purchaseFailedEvent( string error )
	{
		// This exact message, meaning the item is already owned, counts as success and sets Done.
		// Any other text sets Error and is logged.
		if(error == "Unable to buy item (response: 7:Item Already Owned)"){
			SetBuyState(StoreBuyStates.Done);
		}else{
			SetBuyState(StoreBuyStates.Error);
			Debug.Log( "GoogleIAB - purchase failed with error: " + error );
		}
	}

	void purchaseCancelled( string error )
	{
		SetBuyState(StoreBuyStates.Cancel);
		Debug.Log( "purchase cancelled with error: " + error );
	}

	void purchaseCompleteAwaitingVerificationEvent(string one,string two){
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent: "+ one + " " + two );
	}

	void purchaseSucceededEvent( GooglePurchase transaction )
	{
		// This preference is set for every successful purchase, before the SKU is checked.
		PlayerPrefs.SetInt("HasMadePurchase", 1);
				// Credits by SKU. For example, coins_small adds 2000 coins and pearls_huge adds
				// 500 pearls, and each such item is then consumed. The coin doubler only sets the
				// setting and is never consumed. An SKU with no case credits nothing but still
				// reaches the save and state update below.
				switch(transaction.productId) 
				{
				case Products.coins_small:
					Stats.instance.coinsBalance += 2000;
					GoogleIAB.consumeProduct( Products.coins_small );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Coins_0", 1f, 3f);
					break;
				case Products.coins_medium:
					Stats.instance.coinsBalance += 12000;
					GoogleIAB.consumeProduct( Products.coins_medium );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Coins_1", 1f, 3f);
					break;
				case Products.coins_big:
					Stats.instance.coinsBalance += 30000;
					GoogleIAB.consumeProduct( Products.coins_big );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Coins_2", 1f, 3f);
					break;
				case Products.coins_huge:
					Stats.instance.coinsBalance += 100000;
					GoogleIAB.consumeProduct( Products.coins_huge );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Coins_3", 1f, 3f);
					break;
				case Products.pearls_small:
					Stats.instance.pearlsBalance += 10;
					GoogleIAB.consumeProduct( Products.pearls_small );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Pearls_0", 1f, 3f);
					break;
				case Products.pearls_medium:
					Stats.instance.pearlsBalance += 60;
					GoogleIAB.consumeProduct( Products.pearls_medium );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Pearls_1", 1f, 3f);
					break;
				case Products.pearls_big:
					Stats.instance.pearlsBalance += 150;
					GoogleIAB.consumeProduct( Products.pearls_big );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Pearls_2", 1f, 3f);
					break;
				case Products.pearls_huge:
					Stats.instance.pearlsBalance += 500;
					GoogleIAB.consumeProduct( Products.pearls_huge );
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Pearls_3", 1f, 3f);
					break;
				case Products.coin_doubler:
					Settings.instance.coinDoublerEnabled = true;
					MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_SUCCES"), TextManager.GetInstance().GetText("SHOP_PURCHASE_SUCCESSFUL"), "Bank_Badge_Coin_Doubler", 0.6f, 3f);
					break;
				}
				// Saved after every success, including the doubler case, which changes Settings
				// rather than Stats.
				Stats.instance.Save();
				
				// Only a purchase started through BuyProduct, which set Buying, moves to Done. A
				// success arriving in any other state keeps its credit but leaves the buy state
				// unchanged.
				if(_storeBuyState == StoreBuyStates.Buying){
					SetBuyState(StoreBuyStates.Done);
				}
			Debug.Log("purchased product: "+ transaction+ "|"+ transaction.productId);
	}

	void restoreTransactionsFailed( string error)
	{
		SetRestoreState(StoreRestoreStates.Error);
		MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("SHOP_PURCHASE_ERROR"), TextManager.GetInstance().GetText("SHOP_RESTORE_FAILED"), "Bank_Badge_Coin_Doubler", 0.6f, 3f);
		Debug.Log("restoreTransactionsFailed: " + error );
	}

	void restoreTransactionsFinished()
	{
		SetRestoreState(StoreRestoreStates.Done);
		Debug.Log("restoreTransactionsFinished");
	}
	#endregion
}
