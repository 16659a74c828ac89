/*
 * Moves a bubble along positive Y at a random speed and fills it with animated water once its
 * field Y passes waterLineY. While it is full and below SKY_HEIGHT, the water colour blends toward
 * the bottom water colour. A sine wobble squashes and stretches the bubble every frame. MakeFull
 * and MakeEmpty attach or remove the BubbleWater child and resize the collision circle, and
 * _isEmpty guards them so each acts only on a real change.
 */
using System;
using UnityEngine;

public class Bubble : ActorContainer
{
	
	float _speed;
	
	bool _isEmpty;
	
	float _waterLineY;
	
	float _wobbleOffset;
	float _wobbleProgress;
	
	BubbleWater _water;
	FSprite _bubble;
	
	bool _passed;
	
	public Bubble():base(ActorTypes.Bubble)
	{
		_isEmpty = true;
		_wobbleOffset = NMRandom.Float(360.0f);
		
		_bubble = new FSprite("Bubble");
		AddChild(_bubble);
		
		_useCollisionCircle1 = true;
		_collisionCircle1.x = 0;
		_collisionCircle1.y = 0;
		
		// Empty bubbles collide at 40% of their width; full ones use 60%.
		_collisionRadius1 = width * 0.4f;
		
		// The water radius is 45% of the bubble sprite width, so the water sits inside the
		// outline.
		_water = new BubbleWater(_bubble.width*0.45f);
		
		visibilityBehaviour = ActorVisibilityBehaviour.AddRemoveFromLayer;
		
		Reset();
	}
	
	public override void Reset ()
	{
		_speed = NMRandom.Range(Defines.BUBBLE_SPEED_MIN,Defines.BUBBLE_SPEED_MAX);
		
		_passed = false;
		
		base.Reset();
	}
	
	public void Shine()
	{
		float rotation = NMRandom.Float(360.0f);
		
		FSprite shine = new FSprite("Bubble_Shine");
		shine.x = width*0.35f;
		shine.y = height*0.35f;
		shine.rotation = rotation;
		shine.alpha = 0;
		AddChild(shine);
		
		Go.to(shine, 0.3f, new TweenConfig().floatProp("alpha",1.0f).setEaseType(EaseType.ExpoOut).floatProp("rotation",rotation - 20.0f).removeWhenComplete());
		
		SoundPlayer.instance.PlaySound("Coin_Collect",1.5f,.5f);
	}
	
	public void MakeEmpty()
	{
		if(!_isEmpty)
		{
			_water.RemoveFromContainer();
			
			_isEmpty = true;
			
			if(_useCollisionCircle1)
				collisionRadius1 = width * 0.4f;
		}
	}
	
	public void MakeFull()
	{
		
		if(_isEmpty)
		{
			AddChild(_water);
			// Sent to the back so the water draws behind the bubble sprite.
			_water.MoveToBack();
			_isEmpty = false;
			
			if(_useCollisionCircle1)
				collisionRadius1 = width * 0.6f;
			
		}
	}
	
	public void ResetWobble()
	{
		_wobbleOffset = 0;
		_wobbleProgress = 0;
	}
	
	public override void Update (float time, float offsetX, float offsetY)
	{
		_fieldY += _speed * FishMain.time;
		
		if(_isEmpty && _fieldY > _waterLineY)
			MakeFull();
		
		if(!_isEmpty)
		{
			float skyFactor = 0;
			
			// The factor is clamped and then halved, so the bottom colour is blended in at most
			// halfway.
			if(_fieldY < Defines.SKY_HEIGHT)
				skyFactor = NMMath.C_curve(_fieldY/Defines.SKY_HEIGHT);
		
			skyFactor = Mathf.Clamp01(skyFactor);
		
			skyFactor *= 0.5f;
		
			if(isVisible)
			{
				_water.color = Color.Lerp(Defines.WATER_COLOR,Defines.WATER_COLOR_BOTTOM,skyFactor);
				
				// Water is only animated while the bubble is visible.
				_water.Update(FishMain.time);
			}
		}
		
		_wobbleProgress += time;
		// For example, a sine of 1 gives scales of 1.1 by 0.9, so the bubble stretches one way as
		// it narrows the other.
		float factorY = (Mathf.Sin(_wobbleOffset+_wobbleProgress) * 0.1f);
		_scaleX = 1.0f + factorY;
		_scaleY = 1.0f - factorY;
	
		base.Update (time, offsetX, offsetY);
	}
	
	public float waterHeight
	{
		get{return _water.waterHeight;}
		set{_water.waterHeight = value;}
	}

	public float waterLineY
	{
		get {return _waterLineY;}
		set {_waterLineY = value;}
	}
	
	public float speed
	{
		get {return _speed;}
		set{_speed = value;}
	}

	public override float width
	{
		get {return _bubble.width;}
	}
	
	public override float height
	{
		get {return _bubble.height;}
	}
	
	public bool passed
	{
		get {return _passed;}
		set{_passed = value;}
	}
}
