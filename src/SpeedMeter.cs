/*
 * Each Update eases the shown fill toward the fry's speed fraction and picks the fill colour, with
 * nitro taking precedence over turbo; height reports the background's height for layout.
 */
using UnityEngine;

// The fish's speed as a bar, tinted while the turbo or the nitro is on
public class SpeedMeter : FContainer
{
	private static Color TURBO_COLOR = NMMath.GetColorFromHex(0xFFD800);
	private static Color NITRO_COLOR = Color.red;

	private FSprite _background;
	private FWipeSprite _fill;
	private float _speedFrac;

	public SpeedMeter()
	{
		_background = new FSprite("Speed_Meter");
		_background.anchorX = 0;
		AddChild(_background);

		_fill = new FWipeSprite("Speed_Meter_Fill");
		_fill.anchorX = 0;
		_fill.wipeLeftAmount = 0;
		AddChild(_fill);
	}

	public void Update(float time, Fry fry)
	{
		// The target is clamped to 0..1 before merging at a rate of time * 2, so the bar never
		// overfills even when speedFrac does.
		_speedFrac = NMMath.Merge(_speedFrac, Mathf.Clamp01(fry.speedFrac), time * 2);
		_fill.wipeLeftAmount = _speedFrac;

		if(fry.isNitroActive)
		{
			_fill.color = NITRO_COLOR;
		}
		else if(fry.isTurboActive)
		{
			_fill.color = TURBO_COLOR;
		}
		else
		{
			_fill.color = Color.white;
		}
	}

	public float height
	{
		get { return _background.height; }
	}
}
