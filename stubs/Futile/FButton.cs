// Stands in for Futile (the 2D framework the game is written on): FButton and FSliceButton. While on a stage a
// button is a touch target: it takes a touch that lands in its hitRect (even when disabled), unless it or an
// ancestor is invisible; SignalPress fires when the touch begins, SignalRelease when it ends within the hitRect
// expanded by 10 points. The down and over pictures only matter to drawing.
using UnityEngine;

public class FButton : FContainer, FSingleTouchableInterface
{
	public delegate void ButtonSignalDelegate(FButton button);

	public event ButtonSignalDelegate SignalPress;
	public event ButtonSignalDelegate SignalRelease;

	protected FSprite _sprite;
	protected FLabel _label;
	protected Rect _hitRect;
	protected bool _isEnabled = true;

	public FButton(string upElementName)
	{
		_sprite = new FSprite(upElementName);
		AddChild(_sprite);
		_hitRect = _sprite.textureRect;
		EnableSingleTouch();
	}

	// The label sits at the button's centre; a new one replaces the old one
	public FLabel AddLabel(string fontName, string text, Color color)
	{
		if (_label != null) _label.RemoveFromContainer();
		_label = new FLabel(fontName, text);
		_label.color = color;
		AddChild(_label);
		return _label;
	}

	public void SetElements(string upElementName, string downElementName, string overElementName)
	{
		_sprite.SetElementByName(upElementName);
	}

	public virtual bool HandleSingleTouchBegan(FTouch touch)
	{
		if (!IsAncestryVisible() || !_hitRect.Contains(GlobalToLocal(touch.position))) return false;
		if (_isEnabled && SignalPress != null) SignalPress(this);
		return true;
	}

	public virtual void HandleSingleTouchMoved(FTouch touch)
	{
	}

	public virtual void HandleSingleTouchEnded(FTouch touch)
	{
		// A release outside this rect raises nothing here; Futile's FButton raises
		// SignalReleaseOutside then.
		if (!_isEnabled || !_hitRect.CloneWithExpansion(10).Contains(GlobalToLocal(touch.position))) return;
		if (SignalRelease != null) SignalRelease(this);
	}

	/// <summary>
	/// Empty in this stub; Futile's FButton raises SignalReleaseOutside on a cancel.
	/// </summary>
	public virtual void HandleSingleTouchCanceled(FTouch touch)
	{
	}

	public Rect hitRect { get { return _hitRect; } set { _hitRect = value; } }
	public bool isEnabled { get { return _isEnabled; } set { _isEnabled = value; } }
	public FLabel label { get { return _label; } }
	public FSprite sprite { get { return _sprite; } }
}

// A button of a given size, its picture stretched to it
public class FSliceButton : FContainer, FSingleTouchableInterface
{
	public delegate void FSliceButtonSignalDelegate(FSliceButton button);

	public event FSliceButtonSignalDelegate SignalPress;
	public event FSliceButtonSignalDelegate SignalRelease;

	protected FSliceSprite _sprite;
	protected FLabel _label;
	protected Rect _hitRect;
	protected bool _isEnabled = true;

	public FSliceButton(float width, float height, string upElementName, string downElementName)
	{
		_sprite = new FSliceSprite(upElementName, width, height, 0, 0, 0, 0);
		AddChild(_sprite);
		_hitRect = new Rect(-width * 0.5f, -height * 0.5f, width, height);
		EnableSingleTouch();
	}

	// The two numbers place the text on the picture (the game's own addition); only drawing needs them.
	// The label sits at the button's centre; a new one replaces the old one
	public void AddLabel(string fontName, string text, int labelX, int labelY)
	{
		if (_label != null) _label.RemoveFromContainer();
		_label = new FLabel(fontName, text);
		AddChild(_label);
	}

	public virtual bool HandleSingleTouchBegan(FTouch touch)
	{
		if (!IsAncestryVisible() || !_hitRect.Contains(GlobalToLocal(touch.position))) return false;
		if (_isEnabled && SignalPress != null) SignalPress(this);
		return true;
	}

	public virtual void HandleSingleTouchMoved(FTouch touch)
	{
	}

	public virtual void HandleSingleTouchEnded(FTouch touch)
	{
		if (!_isEnabled || !_hitRect.CloneWithExpansion(10).Contains(GlobalToLocal(touch.position))) return;
		if (SignalRelease != null) SignalRelease(this);
	}

	public virtual void HandleSingleTouchCanceled(FTouch touch)
	{
	}

	public bool isEnabled { get { return _isEnabled; } set { _isEnabled = value; } }
	public FLabel label { get { return _label; } }
	public FSliceSprite sprite { get { return _sprite; } }
}
