// Grows a little while pressed, instead of showing another picture
public class FButtonScale : FButton
{
	/// <summary>
	/// The sprite's scale while it is pressed; it goes back to 1 on release.
	/// </summary>
	private const float PRESSED_SCALE = 1.1f;

	public FButtonScale(string upElementName) : base(upElementName)
	{
	}

	public FButtonScale(string upElementName, float hitExpansion) : base(upElementName)
	{
		// Replaces hitRect with a copy expanded by hitExpansion, so touches just outside the
		// sprite still hit the button.
		hitRect = hitRect.CloneWithExpansion(hitExpansion);
	}

	public override bool HandleSingleTouchBegan(FTouch touch)
	{
		bool taken = base.HandleSingleTouchBegan(touch);
		// The button grows only when the base class accepts the touch, so touches it ignores leave
		// it unchanged.
		if (taken) _sprite.scale = PRESSED_SCALE;
		return taken;
	}

	public override void HandleSingleTouchEnded(FTouch touch)
	{
		// The scale is reset before the base class handles the release, and the same happens on
		// cancel, so the button returns to normal size.
		_sprite.scale = 1;
		base.HandleSingleTouchEnded(touch);
	}

	public override void HandleSingleTouchCanceled(FTouch touch)
	{
		_sprite.scale = 1;
		base.HandleSingleTouchCanceled(touch);
	}
}
