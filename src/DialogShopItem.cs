/*
 * Shows a power-up's next upgrade level and its clam price, or a maxed-out message once ownCount
 * reaches availableCount. The constructor and GetText read the same ShopData entry. After Buy,
 * HandleClosing either raises ownCount and charges the price, saving ShopData and Stats, or opens
 * the bank when the balance is too low.
 */
using System;

// The next upgrade of a power-up, for clams
public class DialogShopItem : Dialog
{
	private ShopItem _item;

	public DialogShopItem(string shopItemId) : base(TextManager.GetInstance().GetText(ShopData.instance.GetShopItem(shopItemId).name), GetText(shopItemId))
	{
		_item = ShopData.instance.GetShopItem(shopItemId);

		AddContent(new FSprite(_item.element));

		// The Buy and Cancel buttons appear only while levels remain; a maxed item gets a single
		// Ok button.
		if (_item.ownCount < _item.availableCount)
		{
			AddButton(Effects.CreateSmallButton("Button_Green_Small", TextManager.GetInstance().GetText("STORE_PURCHASE")), "Buy");
			AddButton(Effects.CreateSmallButton("Button_Red_Small", TextManager.GetInstance().GetText("CANCEL")), "Cancel");
		}
		else
		{
			AddButton(Effects.CreateSmallButton("Button_Green_Small", TextManager.GetInstance().GetText("OK")), "Ok");
		}
	}

	private static string GetText(string shopItemId)
	{
		ShopItem item = ShopData.instance.GetShopItem(shopItemId);
		if (item.ownCount >= item.availableCount) return TextManager.GetInstance().GetText("SHOP_ITEM_MAXED");

		return String.Format(TextManager.GetInstance().GetText("SHOP_ITEM_UPGRADE"), item.ownCount + 1, item.availableCount, GetPrice(item).ToString("#,##0"));
	}

	// Clams for the next upgrade
	private static int GetPrice(ShopItem item)
	{
		// The price grows with each level: with 2 levels owned, the third costs 1000 * 3 = 3000
		// clams.
		return 1000 * (item.ownCount + 1);
	}

	protected override void HandleClosing()
	{
		if (!_lastPressedButtonData.Equals("Buy")) return;

		// The price is worked out again from the current ownCount, so it matches the level being
		// bought.
		uint price = (uint)GetPrice(_item);
		if (Stats.instance.coinsBalance >= price)
		{
			_item.ownCount++;
			ShopData.instance.Save();

			Stats.instance.coinsBalance -= price;
			Stats.instance.coinsSpend += price;
			Stats.instance.Save();
		}
		else
		{
			Bank.instance.OpenBankDialog(TextManager.GetInstance().GetText("STORE_NOT_ENOUGH_CLAMS_UPGRADE"), BankMode.Clams_Plus_Doubler);
		}
	}
}
