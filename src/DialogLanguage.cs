using System;
using System.IO;

/// <summary>
/// A button for each language that has a text file (Resources/Texts/<language>.txt); the data is the language's
/// name. Closed from code, it hands back the language in use.
/// </summary>
public class DialogLanguage : Dialog
{
	public DialogLanguage() : base(TextManager.GetInstance().GetText("SETTINGS_LANGUAGE"), string.Empty)
	{
		_cancelData = TextManager.GetInstance().language;

		string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Texts"), "*.txt");
		Array.Sort(files);
		foreach (string file in files)
		{
			string language = Path.GetFileNameWithoutExtension(file);
			AddButton(Effects.CreateSmallButton("Button_Blue_Small", language), language);
		}
	}
}
