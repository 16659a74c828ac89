/*
 * GetInstance creates the shared manager and loads English on the first call; LoadLanguage clears
 * the table before reading, so a missing file throws and leaves the table empty.
 */
using System;
using System.Collections.Generic;
using System.IO;

// The game's texts: one file per language, Resources/Texts/<language>.txt, one "KEY=text" a line
public class TextManager
{
	private static TextManager _instance;

	private string _language;
	private Dictionary<string, string> _texts = new Dictionary<string, string>();

	public static TextManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new TextManager();
			_instance.LoadLanguage("English");
		}
		return _instance;
	}

	public void LoadLanguage(string language)
	{
		_language = language;
		_texts.Clear();
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Texts", language + ".txt")))
		{
			int idx = line.IndexOf('=');
			// idx > 0 skips lines without '=' and lines starting with it; only the first '='
			// splits, so "A=b=c" maps A to "b=c", and a repeated key keeps its last value.
			if (idx > 0)
			{
				_texts[line.Substring(0, idx)] = line.Substring(idx + 1);
			}
		}
	}

	public string GetText(string key)
	{
		string text;
		if (_texts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	public string language
	{
		get { return _language; }
	}
}
