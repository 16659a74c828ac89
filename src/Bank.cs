/*
 * Shows the player's clam and pearl counts as a lazily created singleton placed on
 * FishMain.stageBank, fading in and out with Go tweens. Each frame, Update moves the displayed
 * numbers toward the Stats balances instead of jumping to them. OpenBankDialog builds a Dialog
 * with one button per store product, and the button's data is the product id. When the dialog
 * closes, that id goes to StoreManager.BuyProduct unless the dialog was cancelled. Destroy drops
 * any open dialog without a purchase and clears the singleton.
 */
using System;
using UnityEngine;

// The clam and pearl balances on screen, and the bank's dialog that sells the store's products
public class Bank : FContainer
{
	private static Bank _instance;

	/// <summary>
	/// There are four tiers in each array, and the array index also picks the badge element, so the
	/// first product goes with Bank_Badge_Coins_0.
	/// </summary>
	private static string[] CLAM_PRODUCTS = { Products.coins_small, Products.coins_medium, Products.coins_big, Products.coins_huge };
	private static string[] PEARL_PRODUCTS = { Products.pearls_small, Products.pearls_medium, Products.pearls_big, Products.pearls_huge };

	private BankPositions _position = BankPositions.Lower_Right;
	private FLabel _labelCoins;
	private FLabel _labelPearls;
	/// <summary>
	/// These are the numbers on the labels, which Update moves toward the Stats balances a step at
	/// a time rather than jumping.
	/// </summary>
	private uint _coinsShown;
	private uint _pearlsShown;
	private Dialog _dialog;

	public Bank()
	{
		FSprite coin = new FSprite("Coin_0");
		coin.scale = 0.3f;
		coin.x = -40;
		coin.y = 10;
		AddChild(coin);

		FSprite pearl = new FSprite("Pearl");
		pearl.scale = 0.3f;
		pearl.x = -40;
		pearl.y = -10;
		AddChild(pearl);

		_coinsShown = Stats.instance.coinsBalance;
		_labelCoins = new FLabel("Font_Small", "x" + _coinsShown.ToString("#,##0"));
		_labelCoins.anchorX = 0;
		_labelCoins.x = -28;
		_labelCoins.y = 10;
		AddChild(_labelCoins);

		_pearlsShown = Stats.instance.pearlsBalance;
		_labelPearls = new FLabel("Font_Small", "x" + _pearlsShown.ToString("#,##0"));
		_labelPearls.anchorX = 0;
		_labelPearls.x = -28;
		_labelPearls.y = -10;
		AddChild(_labelPearls);

		// The bank starts invisible until Show fades it in, and assigning position runs the setter
		// that places it on screen.
		alpha = 0;
		position = _position;
	}

	// The bank puts itself (back) on its stage; the flag is passed as false by every caller and has no effect
	public void Show(bool unused, float delay = 0)
	{
		// Show can be called repeatedly, because the bank only joins FishMain.stageBank when it
		// isn't already there.
		if (container != FishMain.stageBank) FishMain.stageBank.AddChild(this);

		Go.to(this, 0.3f, new TweenConfig().floatProp("alpha", 1).setDelay(delay));
	}

	public void Hide(float delay = 0)
	{
		Go.to(this, 0.3f, new TweenConfig().floatProp("alpha", 0).setDelay(delay));
	}

	// The products of the mode, with their prices; isBankOpen stays true until the dialog has closed
	public Dialog OpenBankDialog(string message, BankMode mode)
	{
		// A second call while a dialog is open returns that same dialog and ignores the new
		// message and mode.
		if (_dialog != null) return _dialog;

		_dialog = new Dialog(message, string.Empty);

		// Full gets all three rows, and each Plus_Doubler mode adds the coin doubler after its one
		// currency row. Each row is started before its buttons, because AddButton fills the last
		// row.
		if (mode == BankMode.Full || mode == BankMode.Clams_Only || mode == BankMode.Clams_Plus_Doubler)
		{
			_dialog.AddButtonRow();
			for (int i = 0; i < CLAM_PRODUCTS.Length; i++) AddProductButton(CLAM_PRODUCTS[i], "Bank_Badge_Coins_" + i);
		}
		if (mode == BankMode.Full || mode == BankMode.Pearls_Only || mode == BankMode.Pearls_Plus_Doubler)
		{
			_dialog.AddButtonRow();
			for (int i = 0; i < PEARL_PRODUCTS.Length; i++) AddProductButton(PEARL_PRODUCTS[i], "Bank_Badge_Pearls_" + i);
		}
		if (mode == BankMode.Full || mode == BankMode.Clams_Plus_Doubler || mode == BankMode.Pearls_Plus_Doubler)
		{
			_dialog.AddButtonRow();
			AddProductButton(Products.coin_doubler, "Bank_Badge_Coin_Doubler");
		}

		// Cancel is always the last row, and its data string is the same one HandleDialogClosed
		// checks to skip buying.
		_dialog.AddButtonRow();
		_dialog.AddButton(Effects.CreateSmallButton("Button_Red_Small", TextManager.GetInstance().GetText("CANCEL")), "Cancel");

		_dialog.DialogClosed += HandleDialogClosed;
		_dialog.Show(DialogAnimations.GrowShrinkAlpha);
		FishMain.stageBank.AddChild(_dialog);

		return _dialog;
	}

	private void AddProductButton(string productId, string element)
	{
		FButton button = new FButtonScale(element, 10);

		Product product = StoreManager.instance.GetProduct(productId);
		// Without a store product or a formatted price, the button shows only its badge.
		if (product != null && product.formattedPrice != null)
		{
			button.AddLabel("Font_Small", product.formattedPrice, Defines.BUTTON_TEXT_COLOR);
		}

		_dialog.AddButton(button, productId);
	}

	private void HandleDialogClosed(Dialog dialog)
	{
		dialog.DialogClosed -= HandleDialogClosed;
		dialog.RemoveFromContainer();
		// _dialog is cleared before buying, so isBankOpen already reads false while BuyProduct
		// runs and a new dialog can be opened from it.
		_dialog = null;

		if (!dialog.lastPressedButtonData.Equals("Cancel"))
		{
			StoreManager.instance.BuyProduct((string)dialog.lastPressedButtonData);
		}
	}

	public void HideDialogs()
	{
		// Dialog.Close() closes with its cancel data, so hiding never buys anything.
		if (_dialog != null) _dialog.Close();
	}

	// The shown balances count toward the real ones
	public void Update(float time)
	{
		_coinsShown = CountTo(_coinsShown, Stats.instance.coinsBalance, time);
		_labelCoins.text = "x" + _coinsShown.ToString("#,##0");

		_pearlsShown = CountTo(_pearlsShown, Stats.instance.pearlsBalance, time);
		_labelPearls.text = "x" + _pearlsShown.ToString("#,##0");
	}

	private uint CountTo(uint shown, uint balance, float time)
	{
		// Each frame covers time*5 of the remaining gap, with a minimum of 1. For example, with
		// shown 0, balance 1000 and time 0.02, the count moves 100, then 90 of the 900 left. A
		// frame of 0.2 s or more jumps straight to the balance.
		uint step = (uint)Mathf.Max(1, Mathf.Abs((float)balance - shown) * Mathf.Min(1, time * 5));

		// Limiting the step to the gap keeps the count from overshooting, and the separate
		// branches keep the uint subtraction from wrapping.
		if (shown < balance) return shown + Math.Min(step, balance - shown);
		if (shown > balance) return shown - Math.Min(step, shown - balance);
		return shown;
	}

	// On a reload: the next Bank.instance is a new one, which puts itself on the stage when shown
	public void Destroy()
	{
		// The dialog is dropped without closing, so HandleDialogClosed never runs and no purchase
		// is made.
		if (_dialog != null)
		{
			_dialog.DialogClosed -= HandleDialogClosed;
			_dialog.RemoveFromContainer();
			_dialog = null;
		}

		RemoveFromContainer();
		_instance = null;
	}

	public BankPositions position
	{
		get { return _position; }
		set
		{
			_position = value;
			x = Futile.screen.halfWidth - 60;
			// Upper_Right sits 25 below the top edge and every other position sits 25 above the
			// bottom edge, both 60 in from the right.
			y = _position == BankPositions.Upper_Right ? Futile.screen.halfHeight - 25 : -Futile.screen.halfHeight + 25;
		}
	}

	public bool isBankOpen
	{
		get { return _dialog != null; }
	}

	public static Bank instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Bank();
			}
			return _instance;
		}
	}
}
