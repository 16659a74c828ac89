/*
 * Keeps the theme list in a singleton made on first access. Lookups find nothing until Load has
 * filled the list from FishThemes.json. GetTheme by name gives null for an unknown name.
 * GetNextTheme cycles through the list in file order, wrapping from the end back to the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;

public class FishThemes
{
	private static FishThemes _instance;
	private List<FishTheme> _themes = new List<FishTheme>();

	// The list ships with the game: Resources/FishThemes.json
	public void Load()
	{
		_themes = JsonReader.Deserialize<List<FishTheme>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "FishThemes.json")));
	}

	public int Count
	{
		get { return _themes.Count; }
	}

	public FishTheme GetTheme(int idx)
	{
		return _themes[idx];
	}

	public FishTheme GetTheme(string name)
	{
		return _themes.Find(theme => theme.name == name);
	}

	public FishTheme GetNextTheme(string name)
	{
		// For example, with 3 themes the last one (index 2) leads to index 0. An unknown name
		// gives index -1 and so the first theme.
		return _themes[(_themes.IndexOf(GetTheme(name)) + 1) % _themes.Count];
	}

	public static FishThemes instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FishThemes();
			}
			return _instance;
		}
	}
}
