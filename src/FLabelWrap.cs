/*
 * Wraps text by words. The text setter splits on spaces and measures each longer line with a
 * temporary FLabel. When a line would get wider than _maxWidth, it closes that line. It then
 * stacks the lines downward and shifts them all so the block is centred vertically on the origin.
 */
using UnityEngine;

// A text broken into centred lines, none wider than the given width
public class FLabelWrap : FContainer
{
	private string _fontName;
	private string _text;
	private float _maxWidth;
	/// <summary>
	/// The colour is stored so that lines built by later text changes get it too.
	/// </summary>
	private Color _color = Color.white;

	public FLabelWrap(string fontName, string text, float maxWidth)
	{
		_fontName = fontName;
		_maxWidth = maxWidth;
		this.text = text;
	}

	public string text
	{
		get { return _text; }
		set
		{
			_text = value;

			RemoveAllChildren();
			string line = string.Empty;
			foreach (string word in _text.Split(' '))
			{
				string longer = line.Length == 0 ? word : line + " " + word;
				// The line.Length check keeps a single word wider than _maxWidth on its own line
				// and never leaves an empty line.
				if (line.Length > 0 && new FLabel(_fontName, longer).textRect.width > _maxWidth)
				{
					AddLine(line);
					line = word;
				}
				else
				{
					line = longer;
				}
			}
			AddLine(line);

			float top = 0;
			for (int i = 0; i < GetChildCount(); i++)
			{
				FLabel label = (FLabel)GetChildAt(i);
				label.y = top - label.textRect.height * 0.5f;
				top -= label.textRect.height;
			}
			for (int i = 0; i < GetChildCount(); i++)
			{
				GetChildAt(i).y -= top * 0.5f;
			}
		}
	}

	private void AddLine(string line)
	{
		FLabel label = new FLabel(_fontName, line);
		label.color = _color;
		AddChild(label);
	}

	public Color color
	{
		get { return _color; }
		set
		{
			_color = value;
			for (int i = 0; i < GetChildCount(); i++)
			{
				((FLabel)GetChildAt(i)).color = value;
			}
		}
	}
}
