/*
 * Shop catalogue and owned cosmetics, persisted as JSON in PlayerPrefs under "ShopData" and shared
 * through a lazily created static instance. The constructor fills shopItems with nine power-up
 * entries, and GetShopItem finds one by id with a linear scan. Load and Reset replace the shared
 * instance instead of changing the object they run on.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class ShopData
{
	private const string _key = "ShopData";
	private static ShopData _instance;

	public List<ShopItem> shopItems = new List<ShopItem>();
	public List<string> fishItemsOwned = new List<string>();	// names of the bought themes, items and hats

	public ShopData()
	{
		AddShopItem(ShopItemIds.magnet, "Shop_Badge_Magnet");
		AddShopItem(ShopItemIds.boost, "Shop_Badge_Boost");
		AddShopItem(ShopItemIds.shield, "Shop_Badge_Shield");
		AddShopItem(ShopItemIds.coin_bonus, "Shop_Badge_Coin_Bonus");
		AddShopItem(ShopItemIds.shark, "Shop_Badge_Shark");
		AddShopItem(ShopItemIds.coins, "Shop_Badge_Coins");
		AddShopItem(ShopItemIds.head_start, "Shop_Badge_Head_Start");
		AddShopItem(ShopItemIds.escape, "Shop_Badge_Escape");
		AddShopItem(ShopItemIds.spawn_rate, "Shop_Badge_Spawn_Rate");
	}

	// Five upgrades each; text SHOP_ITEM_<ID>
	private void AddShopItem(string shopItemId, string element)
	{
		ShopItem item = new ShopItem();
		item.shopItemId = shopItemId;
		item.type = ShopItemTypes.Powerup;
		item.element = element;
		item.name = "SHOP_ITEM_" + shopItemId.ToUpper();
		item.availableCount = 5;
		shopItems.Add(item);
	}

	public ShopItem GetShopItem(string shopItemId)
	{
		foreach (ShopItem item in shopItems)
		{
			if (item.shopItemId == shopItemId)
			{
				return item;
			}
		}
		// An unknown id gives null, so callers must check the result.
		return null;
	}

	public bool ownsFishItem(string name)
	{
		return fishItemsOwned.Contains(name);
	}

	public void Save()
	{
		PlayerPrefs.SetString(_key, JsonWriter.Serialize(this));
		PlayerPrefs.Save();
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey(_key))
		{
			_instance = JsonReader.Deserialize<ShopData>(PlayerPrefs.GetString(_key));
		}
	}

	public void Reset()
	{
		// Reset discards both the upgrade states and fishItemsOwned, and the new object is saved
		// at once so the stored copy matches it.
		_instance = new ShopData();
		_instance.Save();
	}

	public static ShopData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ShopData();
			}
			return _instance;
		}
	}
}
