/*
 * The constructor lays out the badge, the label, an optional price row and the bar; Update, given
 * the elapsed seconds, shrinks the bar from full to empty.
 */
using UnityEngine;

// A button with a bar that empties over the given seconds; its owner acts when time is up
public class TimedButton : FButton
{
	private float _seconds;
	private float _timeLeft;

	private FSprite _badge;
	private FWipeSprite _progress;

	public TimedButton(string text, string badgeElement, string priceIcon, int price, float seconds) : base("Button_Timed")
	{
		_seconds = seconds;
		_timeLeft = seconds;

		_badge = new FSprite(badgeElement);
		_badge.x = -_sprite.width * 0.5f;
		AddChild(_badge);

		AddLabel("Font", text, Defines.BUTTON_TEXT_COLOR);

		// With a price, the label moves up by 15% of the button height and the price row sits 20%
		// below centre; a price of 0 or less leaves the label where AddLabel put it and shows no
		// row.
		if(price > 0)
		{
			_label.y = _sprite.height * 0.15f;

			FSpacer priceSpacer = new FSpacer(FSpacerType.Horizontal);
			priceSpacer.spacing = Defines.GUI_SPACING;
			FSprite icon = new FSprite(priceIcon);
			icon.scale = 0.5f;
			priceSpacer.AddChild(icon);
			FLabel priceLabel = new FLabel("Font_Small", price.ToString("#,##0"));
			priceLabel.color = Defines.BUTTON_TEXT_COLOR;
			priceSpacer.AddChild(priceLabel);
			priceSpacer.y = -_sprite.height * 0.2f;
			AddChild(priceSpacer);
		}

		_progress = new FWipeSprite("Button_Timed_Progress");
		_progress.y = -_sprite.height * 0.5f;
		AddChild(_progress);
	}

	public void Update(float time)
	{
		// Clamping at 0 keeps the wipe from going negative once time runs out.
		_timeLeft = Mathf.Max(_timeLeft - time, 0);
		_progress.wipeLeftAmount = _timeLeft / _seconds;
	}

	public void SetProgressColor(Color color)
	{
		_progress.color = color;
	}
}
