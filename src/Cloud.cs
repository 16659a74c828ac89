/*
 * Scrolls a cloud left by speed each frame and marks it obsolete once its right edge passes the
 * left of the screen. Visibility tests treat x as the left edge and y as the vertical centre.
 */
using UnityEngine;

public class Cloud : Actor
{
	float _speed;
	
	public Cloud():base("Cloud_0",ActorTypes.Cloud)
	{
		_speed = 1;
	}
	
	public override bool IsInRect (float left, float right, float top, float bottom)
	{
		return x + width > left && x < right && y + height*0.5f > bottom && y - height*0.5f < top;
	}

	public override void Update (float time, float offsetX, float offsetY)
	{
		_fieldX -= _speed * time;
		
		x = _fieldX - offsetX;
		y = _fieldY - offsetY;
		
		if ( x + width < -Futile.screen.halfWidth) 
		{
			_obsolete = true;
		}
	}
	
	public float speed
	{
		get {return _speed;}
		set{_speed = value;}
	}
}
