/*
 * A thin line that moves left at speedX and eases its width toward a target that grows with speed.
 * It turns obsolete once it is fully past the left screen edge.
 */
using UnityEngine;

public class SpeedLine : Actor
{
	private float _speedX;
	public float widthMultiplier;

	public static int MIN_SPEED = -200;
	public static int MAX_SPEED = -600;
	
	static int MIN_WIDTH = 150;
	static int MAX_WIDTH = 350;
	
	public SpeedLine(float thickness) : base("Line", ActorTypes.SpeedLine)
	{
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
	
		_anchorX = 0;
		height = thickness;
		alpha = 0.2f;
	}
	
	public override void Reset()
	{
		widthMultiplier = 0.5f;
	
		base.Reset();
	}
	
	/// <summary>
	/// Sets the width straight to its speed-based target, unlike Update, which eases toward it.
	/// </summary>
	public void SnapWidth()
	{
		// Faster lines are longer. speedX -400 gives the ratio (400-200)/400 = 0.5 and a width of
		// 250, which the default multiplier of 0.5 halves to 125.
		width = NMMath.Lerp(MIN_WIDTH, MAX_WIDTH, (-_speedX + MIN_SPEED) / (-MAX_SPEED + MIN_SPEED)) * widthMultiplier;
	}

	public override void Update(float time, float offsetX, float offsetY)
	{
		_fieldX += _speedX * FishMain.time;

		float targetWidth = NMMath.Lerp(MIN_WIDTH, MAX_WIDTH, (-_speedX + MIN_SPEED) / (-MAX_SPEED + MIN_SPEED)) * widthMultiplier;
		
		width = NMMath.Merge(width, targetWidth, 500 * FishMain.time);

		x = _fieldX - offsetX;
		y = _fieldY - offsetY;
		
		if(x + width < -Futile.screen.halfWidth)
		{
			_obsolete = true;
		}
	}
	
	public float speedX { set { _speedX = value; } }
}
