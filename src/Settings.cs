/*
 * Player settings, serialized whole as JSON into one PlayerPrefs entry and shared through the
 * lazily created static instance.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Settings
{
	private const string _key = "Settings";
	private static Settings _instance;

	public List<string> activeBoosts = new List<string>();
	public QualityLevel qualityLevel = QualityLevel.High;
	public string fishTheme = "Fry";
	public string fishItem = "Empty";
	public string fishHat = "Empty";
	public string language = "";
	public bool soundFxOn = true;
	public bool musicOn = true;
	public bool showTutorial = true;
	public bool coinDoublerEnabled = false;
	public bool disablePlayServices = false;
	public bool showLoadingMessage = false;

	public void Save()
	{
		// Save writes whichever object it is called on, which need not be the shared instance.
		PlayerPrefs.SetString(_key, JsonWriter.Serialize(this));
		PlayerPrefs.Save();
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey(_key))
		{
			// Load swaps the shared instance for the stored copy instead of filling this object,
			// so a reference taken from instance before Load keeps the old values; with no stored
			// entry nothing changes.
			_instance = JsonReader.Deserialize<Settings>(PlayerPrefs.GetString(_key));
		}
	}

	// The game starts over; what the player bought and chose for the device stays
	public void Reset()
	{
		activeBoosts.Clear();
		fishTheme = "Fry";
		fishItem = "Empty";
		fishHat = "Empty";
		showTutorial = true;
		Save();
	}

	public static Settings instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Settings();
			}
			return _instance;
		}
	}
}
