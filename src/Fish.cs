/*
 * A fish obstacle built from tail, body and blink sprites, layered in that order, with one of
 * three looks chosen through SetType. Each Update keeps baseY at or below -20, bobs the fish on a
 * sine wave around it and tilts it with the matching cosine. It also runs a random blink timer and
 * flaps the tail, then lets the base class place it. Touch marks the fish touched and passed and
 * lengthens the blink. Reset clears those flags and randomises the swim and tail phases, so the
 * fish can be reused.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class Fish : ActorContainer
{
	/// <summary>
	/// Matches the three looks, 0 to 2, that SetType handles.
	/// </summary>
	public static int NR_OF_FISH = 3;

	private FSprite _tail;
	private FSprite _body;
	private FSprite _blink;

	private float _blinkTime;
	private float _nextBlinkIn;

	public bool touched;
	
	private float _swimProgress;

	public float baseY;
	
	private float _flipProgress;
	
	private bool _passed;
	
	public Fish() : base(ActorTypes.Fish)
	{
		_tail = new FSprite("Fish_0_Tail");
		_tail.anchorX = 0;
		AddChild(_tail);
		
		_body = new FSprite("Fish_0");
		AddChild(_body);
		
		_blink = new FSprite("Fish_0_Blink");
		_blink.isVisible = false;
		AddChild(_blink);
		
		// The hit circle is sized from the Fish_0 body and is not resized when SetType picks
		// another look.
		_useCollisionCircle1 = true;
		_collisionRadius1 = width * 0.45f;
		
		_collisionCircle1.y = -5;
		
		scale = 0.9f;
		
		SetType(0);

		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
		
		Reset();
	}

	/// <summary>
	/// Any type outside 0 to 2 leaves the sprites and tail position unchanged. The tail offset is a
	/// fraction of the new body width, so it follows each look's size.
	/// </summary>
	public void SetType(int type)
	{
		switch(type)
		{
		case 0:
			_body.SetElementByName("Fish_0");
			_blink.SetElementByName("Fish_0_Blink");
			_tail.SetElementByName("Fish_0_Tail");

			_tail.x = _body.width * 0.42f;
			_tail.y = 0;
			break;
		case 1:
			_body.SetElementByName("Fish_1");
			_blink.SetElementByName("Fish_1_Blink");
			_tail.SetElementByName("Fish_1_Tail");
			
			_tail.x = _body.width * 0.48f;
			_tail.y = _body.height * -0.2f;
			break;
		case 2:
			_body.SetElementByName("Fish_2");
			_blink.SetElementByName("Fish_2_Blink");
			_tail.SetElementByName("Fish_2_Tail");	

			_tail.x = _body.width * 0.38f;
			_tail.y = _body.height * -0.2f;
			break;
		}
	}
	
	public override void Reset()
	{
		touched = false;

		passed = false;
		
		// Random phases keep fish reset at the same moment from bobbing and flapping in step.
		_swimProgress = NMRandom.Float(1000);
		_flipProgress = NMRandom.Float(1000);
		
		_blink.isVisible = false;
		
		base.Reset();
	}

	public void Touch()
	{
		touched = true;
		passed = true;

		_blinkTime += 0.5f;
	}

	public void Shine()
	{
		float rotation = NMRandom.Float(360);

		FSprite sprite = new FSprite("Bubble_Shine");
		sprite.x = width * 0.22f;
		sprite.y = height * 0.22f;
		sprite.rotation = rotation;
		sprite.alpha = 0;
		AddChild(sprite);

		Go.to(sprite, 0.3f, RXGoKitExtensions.removeWhenComplete(new TweenConfig().floatProp("alpha", 1, false).setEaseType(EaseType.ExpoOut).floatProp("rotation", rotation - 20, false)));

		SoundPlayer.instance.PlaySound("Coin_Collect", 1.5f, 0.5f);
	}
		
	public override void Update(float time, float offsetX, float offsetY)
	{
		// Keeps the bob centre at -20 or lower, so with the 15-unit swing the highest point is -5.
		if(baseY > -20)
		{
			baseY = -20;
		}

		_swimProgress += time * 2;
		
		_fieldY = baseY + Mathf.Sin(_swimProgress) * 15;
		
		rotation = Mathf.Cos(_swimProgress) * 8.5f;
		
		_nextBlinkIn -= FishMain.time;
		if(_nextBlinkIn < 0)
		{
			// A blink lasts 0.1 s, and the next one is scheduled 1 to 3 s later. Touch adds 0.5 s
			// on top.
			_blinkTime += 0.1f;
			_nextBlinkIn = NMRandom.Range(1, 3);
		}
		if(_blinkTime > 0)
		{
			_blinkTime -= FishMain.time;
		}
		_blink.isVisible = _blinkTime > 0;
		
		_flipProgress += 5 * FishMain.time;
		// The tail angle swings between -20 and 0 degrees.
		_tail.rotation = Mathf.Sin(_flipProgress) * 10 - 10;
		
		base.Update(time, offsetX, offsetY);
	}
	
	public override float width { get { return _body.width; } }
	public override float height { get { return _body.height; } }

	public bool passed
	{
		get { return _passed;}
		set 
		{
			_passed = value;
		}
	}
}
