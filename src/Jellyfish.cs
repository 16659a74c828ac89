/*
 * A jellyfish obstacle that drifts vertically toward the fry it is linked to, waves its two
 * tentacle sprites and blinks at random. Touch starts a short blink. Unless the fry is invincible
 * or boosting, it also starts a 0.35 s shock that shows the shock sprite and jitters the screen
 * position. Update sets x and y itself from the field position and camera offsets instead of
 * calling the base update. It marks the jellyfish obsolete once its right edge is past the left
 * screen edge.
 */
using System;
using UnityEngine;

public class Jellyfish : ActorContainer
{
	private FSprite _tentacles1;
	private FSprite _tentacles2;
	private FSprite _body;
	private FSprite _blink;
	private FSprite _shock;
	
	private float _blinkTime;
	private float _nextBlinkIn;
	
	private float _shockTime;
	
	private float _tentacleWave;

	/// <summary>
	/// Must be set before Touch is called. Update skips the chase when it is null.
	/// </summary>
	public Fry fry;
	private float _speed;

	public bool touched;
	
	public Jellyfish() : base(ActorTypes.Jellyfish)
	{
		_tentacles1 = new FSprite("Jellyfish_Tentacles_0");
		AddChild(_tentacles1);

		_tentacles2 = new FSprite("Jellyfish_Tentacles_1");
		AddChild(_tentacles2);

		_body = new FSprite("Jellyfish");
		AddChild(_body);

		_blink = new FSprite("Jellyfish_Blink");
		AddChild(_blink);
		_blink.isVisible = false;

		_shock = new FSprite("Jellyfish_Shock");
		AddChild(_shock);
		_shock.isVisible = false;

		_useCollisionCircle1 = true;
		_collisionCircle1.x = 0;
		_collisionCircle1.y = 20;
		_collisionRadius1 = width * 0.4f;
		
		_useCollisionRect = true;
		_collisionRect.x = width * -0.4f;
		_collisionRect.y = height * -0.45f;
		_collisionRect.width = width * 0.8f;
		_collisionRect.height = height * 0.45f;
		
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
		
		Reset();
	}
	
	public override void Reset()
	{
		touched = false;
	
		_speed = 0;

		// A random phase and random tentacle offsets keep several jellyfish from moving in step.
		_tentacleWave = NMRandom.Range(0, 2 * Mathf.PI);
		_tentacles1.y = NMRandom.Range(0, 6);
		_tentacles2.y = NMRandom.Range(0, 6);

		_shock.isVisible = false;

		base.Reset();
	}

	public void Touch()
	{
		touched = true;

		_blinkTime += 0.3f;

		if(!fry.isInvincible && !fry.boosting)
		{
			_shock.isVisible = true;
			_shockTime = 0.35f;
		}
	}

	public override void Update(float time, float offsetX, float offsetY)
	{
		_tentacleWave += time * 2;
		_tentacles1.rotation = Mathf.Sin(_tentacleWave) * 5;
		_tentacles2.rotation = Mathf.Cos(_tentacleWave) * 5;
		
		rotation = Mathf.Cos(_tentacleWave * 0.2f) * 10;
		
		if(fry != null)
		{
			if(fry.fieldY > _fieldY)
			{
				// Accelerates 200 units per second squared toward the fry's height, capped at 45
				// units per second either way.
				_speed += 200 * time;
			}
			else
			{
				_speed -= 200 * time;
			}
			_speed = Mathf.Clamp(_speed, -45, 45);
		}

		_fieldY += FishMain.time * _speed;

		// The jellyfish never rises above -30.
		if(_fieldY > -30)
		{
			_fieldY = -30;
		}

		if(_shockTime > 0)
		{
			_shockTime -= time;

			if(_shockTime <= 0)
			{
				_shock.isVisible = false;
			}
		}

		_nextBlinkIn -= FishMain.time;
		if(_nextBlinkIn < 0)
		{
			_blinkTime += 0.1f;
			_nextBlinkIn = NMRandom.Range(1, 4);
		}
		if(_blinkTime > 0)
		{
			_blinkTime -= FishMain.time;
		}
		_blink.isVisible = _blinkTime > 0;
		
		if(_shockTime > 0)
		{
			// The eased ratio picks a jitter range between 0.5 and 1.5. The ratio stays clamped at
			// 1 during the first 0.1 s of a 0.35 s shock, then falls toward 0.
			float shockAmount = Mathf.Lerp(0.5f, 1.5f, NMMath.EaseInCirc(Mathf.Clamp01(_shockTime / 0.25f)));
			x = _fieldX - offsetX + NMRandom.Range(-shockAmount, shockAmount);
			y = _fieldY - offsetY + NMRandom.Range(-shockAmount, shockAmount);
		}
		else
		{
			x = _fieldX - offsetX;
			y = _fieldY - offsetY;
		}
		
		if(x + width * 0.5f < -Futile.screen.halfWidth)
		{
			_obsolete = true;
		}
	}
	
	public override float width { get { return _body.width; } }
	public override float height { get { return _body.height; } }
}
