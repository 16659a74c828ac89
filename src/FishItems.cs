/*
 * Keeps the item list in a singleton made on first use. The list stays empty until Load has read
 * FishItems.json. GetItem by name returns null if no item matches. GetNextItem goes to the
 * following entry and wraps from the last entry to the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;

public class FishItems
{
	private static FishItems _instance;
	private List<FishItem> _items = new List<FishItem>();

	// The list ships with the game: Resources/FishItems.json
	public void Load()
	{
		_items = JsonReader.Deserialize<List<FishItem>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "FishItems.json")));
	}

	public int Count
	{
		get { return _items.Count; }
	}

	public FishItem GetItem(int idx)
	{
		return _items[idx];
	}

	public FishItem GetItem(string name)
	{
		return _items.Find(item => item.name == name);
	}

	public FishItem GetNextItem(string name)
	{
		// An unknown name makes IndexOf return -1, which leads to index 0, the first item.
		return _items[(_items.IndexOf(GetItem(name)) + 1) % _items.Count];
	}

	public static FishItems instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FishItems();
			}
			return _instance;
		}
	}
}
