/*
 * The static instance is created on first use as StoreManagerGooglePlay. Subclasses implement the
 * store operations and record their progress through the protected state fields and setters.
 * GetProduct searches the loaded product list by id.
 */
using UnityEngine;
using System.Collections.Generic;

// The in-app store: Google Play's (StoreManagerGooglePlay)
public abstract class StoreManager
{
	private static StoreManager _instance;

	protected bool _areInAppPurchaseAvailable;
	protected StoreLoadStates _storeLoadState;
	protected StoreBuyStates _storeBuyState;
	protected StoreRestoreStates _storeRestoreState;
	protected List<Product> _products = new List<Product>();

	public static StoreManager instance
	{
		get
		{
			if (_instance == null) _instance = new StoreManagerGooglePlay();
			return _instance;
		}
	}

	public abstract void Start();
	public abstract void Stop();
	public abstract void LoadProducts();
	public abstract void BuyProduct(string productId);
	public abstract void RestorePurchases();
	public abstract bool CanMakePayments();

	public Product GetProduct(string productId)
	{
		// Find returns the first product with that id, or the type's default when none matches.
		return _products.Find(product => product.productId == productId);
	}

	protected void SetBuyState(StoreBuyStates state)
	{
		_storeBuyState = state;
	}

	protected void SetRestoreState(StoreRestoreStates state)
	{
		_storeRestoreState = state;
	}

	public StoreBuyStates storeBuyState { get { return _storeBuyState; } }
}
