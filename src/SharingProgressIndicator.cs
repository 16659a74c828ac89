/*
 * A spinning sprite placed in the screen's bottom-right corner, inset by two GUI spacings; it
 * starts fully transparent and turns 360 degrees times FishMain.time on each update.
 */
using UnityEngine;

public class SharingProgressIndicator : FContainer
{
	private FSprite _indicator;

	public SharingProgressIndicator()
	{
		_indicator = new FSprite("Progress_Indicator");
		AddChild(_indicator);

		x = Futile.screen.halfWidth - _indicator.width * 0.5f - Defines.GUI_SPACING * 2;
		y = -Futile.screen.halfHeight + _indicator.height * 0.5f + Defines.GUI_SPACING * 2;
		alpha = 0;

		ListenForUpdate(Update);
	}

	private void Update()
	{
		_indicator.rotation += FishMain.time * 360;
	}
}
