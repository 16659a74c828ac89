/*
 * Draws the text twice. A black copy at half alpha is added first so it sits behind, moved by the
 * shadow offsets. The real label is added on top. The text and anchor setters update both labels
 * so the shadow follows the text, but textColor tints only the front label.
 */
using UnityEngine;

public class FLabelShadow : FContainer
{
	private FLabel _shadow;
	private FLabel _label;
	private float _shadowOffsetX = 2;
	private float _shadowOffsetY = -2;

	public FLabelShadow(string fontName, string text)
	{
		_shadow = new FLabel(fontName, text);
		_shadow.color = Color.black;
		_shadow.alpha = 0.5f;
		_shadow.x = _shadowOffsetX;
		_shadow.y = _shadowOffsetY;
		AddChild(_shadow);

		_label = new FLabel(fontName, text);
		AddChild(_label);
	}

	public string text
	{
		get { return _label.text; }
		set
		{
			_label.text = value;
			_shadow.text = value;
		}
	}

	public Color textColor
	{
		get { return _label.color; }
		set { _label.color = value; }
	}

	public float shadowOffsetX
	{
		get { return _shadowOffsetX; }
		// The setter updates both the stored offset and the shadow's position.
		set { _shadowOffsetX = _shadow.x = value; }
	}

	public float shadowOffsetY
	{
		get { return _shadowOffsetY; }
		set { _shadowOffsetY = _shadow.y = value; }
	}

	public float anchorX
	{
		get { return _label.anchorX; }
		set { _label.anchorX = _shadow.anchorX = value; }
	}

	public float anchorY
	{
		get { return _label.anchorY; }
		set { _label.anchorY = _shadow.anchorY = value; }
	}

	public Rect textRect
	{
		get { return _label.textRect; }
	}

	public float height
	{
		// Uses the front label's text height times this container's own scaleY.
		get { return _label.textRect.height * scaleY; }
	}
}
