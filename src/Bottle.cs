/*
 * Places a bottle floating on the water. Each Update puts it at its field position minus the
 * camera offset, tilts the inner container by waterAngle, and lifts it by waterHeight plus a fixed
 * 15 offset. Two faint shine sprites turn behind it at different speeds. It marks itself obsolete
 * once it is off the left edge. The public destination, velocity, scale and rotation fields are
 * only stored here, for other code to use.
 */
using UnityEngine;

public class Bottle : FContainer
{
// props
	float _fieldX = 0;
	float _fieldY = 0;
	
	FContainer _bottleContainer;
	FSprite _shine1;
	FSprite _shine2;
	FSprite _bottle;
	
	int _idx = 0;
	
	public float destX;
	public float destY;
	public Vector2 velocity;
	public float scaleStart;
	public float scaleDest;
	
	public float rotationStart;
	public float rotationDest;
	
	
	public float waterHeight = 0;
	
	public float waterAngle = 0;
	
	public bool obsolete = false;
	public bool touched = false;
	/// <summary>
	/// Exposed read-only, so other code can match the bottle's visible lift.
	/// </summary>
	float _bottleContainerOffsetY = 15;
	
	public Bottle(int idx)
	{
		_idx = idx;
		
		AddChild(_bottleContainer = new FContainer());
		_shine1 = new FSprite("Shine");
		_shine1.scale = 3.0f;
		_shine1.alpha = 0.35f;
		_bottleContainer.AddChild(_shine1);
		
		_shine2 = new FSprite("Shine");
		_shine2.scale = 3.0f;
		_shine2.alpha = 0.35f;
		_bottleContainer.AddChild(_shine2);
		
		_bottle = new FSprite("Bottle");
		_bottleContainer.AddChild(_bottle);
	}

	
	public void Update(float offsetX, float offsetY)
	{
		_shine1.rotation += 20.0f*FishMain.time;
		_shine2.rotation += 5.0f*FishMain.time;
		
		x = _fieldX - offsetX;
		y = _fieldY - offsetY;
		
		_bottleContainer.rotation = waterAngle;
		_bottleContainer.x = 0;
		_bottleContainer.y = waterHeight + _bottleContainerOffsetY;
		
		// The bottle's height is used as the margin past the left screen edge.
		if(x + _bottle.height < -Futile.screen.halfWidth)
			obsolete = true;
	}

	public float fieldX
	{
		get{return _fieldX;}
		set{_fieldX = value;}
	}
	
	public float fieldY
	{
		get{return _fieldY;}
		set{_fieldY = value;}
	}
	
	public float height
	{
		get{return _bottle.height;}
	}
	
	public float bottleContainerOffsetY
	{
		get{return _bottleContainerOffsetY;}
	}
	
	public int idx
	{
		get{return _idx;}
	}
}
