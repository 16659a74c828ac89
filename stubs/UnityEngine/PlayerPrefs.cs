// Stand-in for Unity's engine: PlayerPrefs, kept in a JSON file so that they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string _path = Environment.GetEnvironmentVariable("SMALLFRY_PREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SmallFry", "PlayerPrefs.json");
		static Dictionary<string, JsonElement> _prefs;

		// Where the prefs are kept; setting it reads them from there
		public static string path
		{
			get { return _path; }
			set { _path = value; _prefs = null; }
		}

		static Dictionary<string, JsonElement> prefs
		{
			get
			{
				if (_prefs == null)
				{
					_prefs = File.Exists(_path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_path)) : new Dictionary<string, JsonElement>();
				}
				return _prefs;
			}
		}

		public static bool HasKey(string key) { return prefs.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement value;
			return prefs.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement value;
			return prefs.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
		}

		public static void SetInt(string key, int value) { prefs[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { prefs[key] = JsonSerializer.SerializeToElement(value); }


		/// <summary>
		/// Only this method writes the file here, whereas Unity also writes preferences to disk on
		/// its own when the application quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
			File.WriteAllText(_path, JsonSerializer.Serialize(prefs));
		}
	}
}
