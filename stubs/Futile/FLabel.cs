// Stands in for Futile (the 2D framework the game is written on): FLabel, a line of text. No font is loaded:
// every character is CHAR_WIDTH points wide and a line LINE_HEIGHT points high, so textRect grows with the text.
using UnityEngine;

public class FLabel : FNode
{
	public const float CHAR_WIDTH = 6;
	public const float LINE_HEIGHT = 20;

	protected string _text;
	protected Color _color = Color.white;
	protected float _anchorX = 0.5f;
	protected float _anchorY = 0.5f;

	public FLabel(string fontName, string text)
	{
		_text = text;
	}

	public string text { get { return _text; } set { _text = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public float anchorX { get { return _anchorX; } set { _anchorX = value; } }
	public float anchorY { get { return _anchorY; } set { _anchorY = value; } }

	// The text's rectangle around the anchor, unscaled
	public Rect textRect
	{
		get
		{
			float width = _text.Length * CHAR_WIDTH;
			return new Rect(-_anchorX * width, -_anchorY * LINE_HEIGHT, width, LINE_HEIGHT);
		}
	}
}

// A letter of a font's text mesh (the element type of FLetterQuadLine.quads)
public struct FLetterQuad
{
}
