using System;
using System.IO;

// A button for each language with a text in Resources/Texts; the data is its name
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
