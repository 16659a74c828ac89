/*
 * Keeps the hat list in a singleton created on first access. It stays empty until Load reads the
 * JSON, so lookups must come after Load. A lookup by name returns null when no hat matches.
 * GetNextHat steps through the list in order and wraps around.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;

public class FishHats
{
	private static FishHats _instance;
	private List<FishHat> _hats = new List<FishHat>();

	// The list ships with the game: Resources/FishHats.json
	public void Load()
	{
		_hats = JsonReader.Deserialize<List<FishHat>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "FishHats.json")));
	}

	public int Count
	{
		get { return _hats.Count; }
	}

	public FishHat GetHat(int idx)
	{
		return _hats[idx];
	}

	public FishHat GetHat(string name)
	{
		return _hats.Find(hat => hat.name == name);
	}

	public FishHat GetNextHat(string name)
	{
		// For example, the last of 5 hats (index 4) leads to index 0. An unknown name gives
		// IndexOf -1, so the first hat is returned.
		return _hats[(_hats.IndexOf(GetHat(name)) + 1) % _hats.Count];
	}

	public static FishHats instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FishHats();
			}
			return _instance;
		}
	}
}
