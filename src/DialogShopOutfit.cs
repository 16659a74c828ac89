/*
 * Sells a theme, an item and a hat as one purchase. The constructor sets each part already owned
 * or priced 0 to null and adds the rest into _price. On Buy with enough clams, HandleClosing marks
 * the remaining names as owned and charges the total.
 */
using System;

// Buys the parts of an outfit that are not owned yet and have a price
public class DialogShopOutfit : Dialog
{
	private string[] _names;
	private int _price;

	public DialogShopOutfit(string theme, string item, string hat) : base(TextManager.GetInstance().GetText("STORE_OUTFIT_HEADER"), string.Empty)
	{
		_names = new string[] { theme, item, hat };
		int[] prices = new int[] { FishThemes.instance.GetTheme(theme).price, FishItems.instance.GetItem(item).price, FishHats.instance.GetHat(hat).price };

		for (int i = 0; i < _names.Length; i++)
		{
			// For example, theme owned, item priced 0, hat priced 300: only the hat stays, so
			// _price is 300.
			if (ShopData.instance.ownsFishItem(_names[i]) || prices[i] == 0) _names[i] = null;
			else _price += prices[i];
		}

		AddContent(new FLabelWrap("Font_Small", String.Format(TextManager.GetInstance().GetText("STORE_OUTFIT_TEXT"), _price.ToString("#,##0")), Defines.DIALOG_DEFAULT_WIDTH));
		AddButton(Effects.CreateSmallButton("Button_Green_Small", TextManager.GetInstance().GetText("STORE_PURCHASE")), "Buy");
		AddButton(Effects.CreateSmallButton("Button_Red_Small", TextManager.GetInstance().GetText("CANCEL")), "Cancel");
	}

	protected override void HandleClosing()
	{
		// If the balance is short, the dialog just closes and nothing is bought or charged.
		if (!_lastPressedButtonData.Equals("Buy") || Stats.instance.coinsBalance < _price) return;

		foreach (string name in _names)
		{
			if (name != null) ShopData.instance.fishItemsOwned.Add(name);
		}
		ShopData.instance.Save();

		Stats.instance.coinsBalance -= (uint)_price;
		Stats.instance.coinsSpend += (uint)_price;
		Stats.instance.Save();
	}
}
