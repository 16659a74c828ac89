/*
 * Moves a spinning asteroid sprite horizontally across the field at the set speed, and marks it
 * obsolete once it is fully past the left screen edge. Each Reset picks a random spin rate, spin
 * direction and size, and rebuilds the collision circle to match. Shine overlays a fading, turning
 * highlight and plays a collect sound. touched and passed are flags for outside code, and Reset
 * clears both.
 */
using System;
using UnityEngine;

public class Asteroid : ActorContainer
{
	FSprite _asteroid;
	float _speed;
	float _rotationSpeed;
	public bool touched;
	bool _passed;
	
	public Asteroid ()
	:base(ActorTypes.Asteroid)
	{
		_asteroid = new FSprite("Asteroid");
		AddChild(_asteroid);
		Reset();
	}
		
	public override void Reset ()
	{
		// Spin is 60 to 120 degrees per second, negated on about half of the resets, so asteroids
		// turn either way.
		_rotationSpeed = NMRandom.Range(60,120);
		
		if(NMRandom.Int()%2 == 0)
			_rotationSpeed *= -1.0f;
		
		scale = NMRandom.Range(.8f,1.1f);
		
		_useCollisionCircle1 = true;
		// Taken after the random scale is applied, so the collision radius follows the new size.
		_collisionRadius1 = height * 0.5f;
		touched = false;
		_passed = false;
		
		base.Reset();
	}
	
	public void Shine()
	{
		float rotation = NMRandom.Float(360.0f);
		
		FSprite shine = new FSprite("Bubble_Shine");
		shine.x = width*0.32f;
		shine.y = height*0.32f;
		shine.rotation = rotation;
		shine.alpha = 0;
		AddChild(shine);
		
		Go.to(shine, 0.3f, new TweenConfig().floatProp("alpha",1.0f).setEaseType(EaseType.ExpoOut).floatProp("rotation",rotation - 20.0f).removeWhenComplete());
		
		SoundPlayer.instance.PlaySound("Coin_Collect",1.5f,.5f);
	}
	
	public void SetElement(string elementName)
	{
		_asteroid.SetElementByName(elementName);
	}
	
	public override void Update (float time, float offsetX, float offsetY)
	{
		_fieldX += _speed * FishMain.time;
		
		_asteroid.rotation += _rotationSpeed * FishMain.time;
		
		base.Update (time, offsetX, offsetY);
		
		// The margin is the sprite's unscaled source width, so the asteroid is fully off screen
		// before it is retired.
		if(x < -Futile.screen.halfWidth - _asteroid.element.sourceSize.x) obsolete = true;
	}
	
	override public float width
	{
		get{return _asteroid.width;}
	}
	
	override public float height
	{
		get{return _asteroid.height;}
	}
	
	public float speed
	{
		get{return _speed;}
		set{_speed = value;}
	}
	
	public bool passed
	{
		get{return _passed;}
		set{_passed = value;}
	}
}
