/*
 * Runs a floating pickup that approaches the player's fish and bobs vertically. Once collected, it
 * flips its badge while a halo particle burst plays. A PowerUp is built obsolete and becomes live
 * only through Reset, which picks the badge sprite by type and places it 600 units ahead of the
 * fish. Update then closes that gap at the fish's speed and marks the pickup obsolete when it
 * leaves the left edge or finishes its collect animation.
 */
using UnityEngine;

public class PowerUp : FContainer
{
	private float _fieldX;
	private float _fieldY;
	private float _baseY;
	private float _distance;
	private float _speed;
	private float _verticleProgress;
	private float _amplitude;
	private bool _obsolete;
	
	public bool collected;
	
	private PowerUpTypes _type;
	private PowerUpStates _state;
	private float _progress;
	private ParticleSystems _particleSystem;
	private FContainer _particleContainer;
	private FSprite _badge;
	
	
	public PowerUp ()
	{	
		// obsolete reports true until the first Reset.
		_obsolete = true;
		this.collected = false;
		_particleSystem = new ParticleSystems(8,8);
		this.AddChild(_particleContainer = new FContainer());
		this.AddChild(_badge = new FSprite("Powerup_Magnet"));
	}
	
	public void Reset(float fieldX, float fieldY, PowerUpTypes type)
	{
		_type = type;
		switch (type)
		{
		case PowerUpTypes.Boost:
			_badge.element = Futile.atlasManager.GetElementWithName("Powerup_Boost");
			break;
		case PowerUpTypes.Magnet:
			_badge.element = Futile.atlasManager.GetElementWithName("Powerup_Magnet");
			break;
		case PowerUpTypes.Shield :
			_badge.element = Futile.atlasManager.GetElementWithName("Powerup_Shield");
			break;
		case PowerUpTypes.Coins:
			_badge.element = Futile.atlasManager.GetElementWithName("Powerup_Coins");
			break;
		case PowerUpTypes.Pearl:
			_badge.element = Futile.atlasManager.GetElementWithName("Powerup_Pearl");
			break;
		}
		
		_fieldX = fieldX;
		_fieldY = fieldY;
		_baseY = fieldY;
		_distance = 600.0f;
		_speed = 100.0f;
		
		_amplitude = 75.0f;
		
		_obsolete = false;
		this.collected = false;
		_badge.scale = 1.0f;
		
		_state = PowerUpStates.Normal;
		_progress = 0.0f;
	}
	
	public void Collect()
	{
		_state = PowerUpStates.Collecting;
		_progress = 0.0f;
		
		this.collected = true;

		ParticleEmitter haloEmitter = _particleSystem.AddParticleEmitter("Halo",_particleContainer);
		haloEmitter.shader = FShader.Additive;
		Effects.initEmitter_Powerup_Collect_Halo_Blast(haloEmitter,new Vector2(0.0f,0.0f),3.5f);
	}
	
	public void Update(float time,Fry fish, float offsetX, float offsetY)
	{
		_verticleProgress += time *2;
		
		// Closing speed grows with the fish's extra speed; for example, ratio 0.5 and frac 1 give
		// 150. Boosting adds another 200 per time unit.
		float playerSpeed = _speed + _speed*fish.extraSpeedRatio*fish.extraSpeedFrac;
		
		_distance -= playerSpeed * time;
		
		if(fish.boosting)
		{
			_distance -= _speed*2.0f * time;
		}
		
		_fieldX = (fish.fieldX+_distance);
		_fieldY = _baseY + Mathf.Cos(_verticleProgress)*_amplitude;
		x = _fieldX - offsetX;
		y = _fieldY - offsetY;
		
		if(_state == PowerUpStates.Collecting)
		{
			_progress += time *2;
			// The sine flips the badge's x scale back and forth. The pickup becomes obsolete after
			// 0.5 time units, but only once the halo emitters have finished.
			_badge.scaleX = Mathf.Sin(_progress *10.0f);
			if(_progress >= 1.0f && !_particleSystem.HasActiveEmitters())
			{
				_obsolete = true;
			}
		}
		
		_particleSystem.Update(time,0.0f,0.0f);
		
		// Once x plus the badge width falls left of -halfWidth, the pickup is retired as well.
		if(x+width < -Futile.screen.halfWidth)
		{
			_obsolete = true;
		}
	}
	
	public float fieldX
	{
		get { return _fieldX; }
	}
	
	public float fieldY
	{
		get { return _fieldY; }
	}
	
	public float width
	{
		get { return _badge.width; }
	}
	
	public PowerUpTypes type
	{
		get { return _type; }
	}
	
	public PowerUpStates state
	{
		get { return _state; }
	}
	
	public bool obsolete
	{
		get { return _obsolete; }
	}
}

public enum PowerUpTypes
{
	Boost,
	Magnet,
	Shield,
	Coins,
	Pearl
}

public enum PowerUpStates
{
	Normal,
	Collecting,
}
