/*
 * A light-ray sprite hanging from its top centre. It sways sideways, fades in over its first
 * second when fadeIn is set, and fades out between 5 and 6 seconds of life. When fadeWithDepth is
 * set, it also fades with camera depth.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class Ray : Actor
{
	private float _offset;
	private float _life;

	public bool fadeIn;
	public bool fadeWithDepth;

	public Ray(string elementName = "Ray") : base(elementName, ActorTypes.Ray)
	{
		anchorX = 0.5f;
		anchorY = 1;
		
		scaleX = NMRandom.Range(1.5f, 3.5f);
		scaleY = NMRandom.Range(30, 40);
		
		rotation = 15;
		
		alpha = 0;
		
		color = NMMath.GetColorFromHex(0x9db9f9);
		
		_offset = NMRandom.Float(360);
	}
	
	public override void Reset()
	{
		alpha = 0;
		
		_life = 0;
		
		fadeIn = false;

		fadeWithDepth = true;
		
		base.Reset();
	}
	
	public override void Update(float time, float offsetX, float offsetY)
	{
		_offset += FishMain.time * 1;
		
		_fieldX += Mathf.Cos(_offset) * width * FishMain.time;

		_life += FishMain.time;

		float life = 1;

		if(_life <= 1 && fadeIn)
		{
			life = Mathf.Lerp(0.01f, 1, _life);
		}
		else if(_life > 5)
		{
			// At _life 5.5 this gives 0.5. From 6 on it is 0, and the ray turns obsolete.
			life = Mathf.Lerp(1, 0, _life - 5);
		}
		
		base.Update(time, offsetX, offsetY);
		
		if(fadeWithDepth)
		{
			// c1 is 0 when -offsetY is 60 BASE_SIZE and 1 when it is 30. The ray therefore has
			// full 0.1 alpha at 60 BASE_SIZE or more and none at 30 or less.
			float c1 = (-offsetY - 60 * Defines.BASE_SIZE) / (-30 * Defines.BASE_SIZE);
			alpha = Mathf.Lerp(0.1f, 0, Mathf.Clamp01(c1)) * life;
		}
		else
		{
			alpha = 0.1f * life;
		}
		
		if(x < -Futile.screen.halfWidth || life <= 0)
		{
			obsolete = true;
		}
	}
}
