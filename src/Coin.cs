/*
 * Runs a coin through three states. In Normal, it orbits baseX and baseY on an ellipse of the set
 * amplitudes while baseX drifts by baseSpeed. In Collecting, it flies in screen space toward destX
 * and destY and shrinks toward scaleDest. In Attracting, its field position is pulled from the
 * orbit to the destination over about two thirds of a second. Setting state resets progress, and
 * coinValue chooses the sprite. Reset restores the defaults so a coin can be reused.
 */
using UnityEngine;

public class Coin : Actor
{
	private float _baseX;
	private float _baseY;
	
	private float _attractStartX;
	private float _attractStartY;
	
	private float _destX;
	private float _destY;
	private float _scaleDest;
	
	private Vector2 _velocity;
	
	private Trail _trail;
	
	private float _amplitudeX = 0;
	private float _amplitudeY = 0;
	
	private float _rotationSpeed = 0;
	private float _rotationOffset = 0;
	
	private CoinStates _state;
	
	float _progress;
	
	float _speed = 0;
	
	uint _coinValue = 0;
	uint _fakeValue = 0;
	
	CoinGroup _coinGroup;
	
	float _baseSpeed = 0;
	
	public Coin():base("Coin_0",ActorTypes.Coin)
	{
		_useCollisionCircle1 = true;
		_collisionCircle1.x = 0;
		_collisionCircle1.y = 0;
		
		// The collision radius is 70% of the sprite width.
		_collisionRadius1 = width * 0.7f;
		
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
		
		Reset();
	}
	
	public override void Reset ()
	{
		_amplitudeX = 0;
		_amplitudeY = 0;
		_rotationOffset = 0;
		
		// Measured in turns per second, because the phase is multiplied by 2π.
		_rotationSpeed = 0.5f;
		
		_state = CoinStates.CoinState_Normal;
		
		_progress = 0;
		
		_trail = null;
		
		_coinGroup = null;
		
		coinValue = 1;
		_fakeValue = 1;
		_baseSpeed = 0;
		
		base.Reset();
	}
	
	public override void Update (float time, float offsetX, float offsetY)
	{
		switch(_state)
		{
			case CoinStates.CoinState_Normal:
			{
				// With both amplitudes at zero, the coin keeps whatever field position it was
				// given and baseSpeed has no effect.
				if(_amplitudeX > 0 || _amplitudeY > 0)
				{
					_rotationOffset += _rotationSpeed * time;
				
					_baseX += _baseSpeed * time;
					
					_fieldX = _baseX + Mathf.Cos(_rotationOffset * Mathf.PI * 2.0f) * _amplitudeX;
					_fieldY = _baseY + ( Mathf.Sin ( _rotationOffset * Mathf.PI * 2.0f ) * _amplitudeY );
					
				}
				
				base.Update (time,offsetX,offsetY);
				
				if(x + width < -Futile.screen.halfWidth) obsolete = true;
			}
			break;
			case CoinStates.CoinState_Collecting:
			{
				_progress += _speed * time;
				
				// The Y velocity grows by 100 per second and is subtracted, so the coin arcs
				// toward negative Y before the lerp pulls it in.
				_velocity.y += 100 * time;
				x -= _velocity.x * time;
				y -= _velocity.y * time;
				
				float factor = NMMath.EaseInCubic(_progress);
				
				// Each frame lerps from the current position with a cubic-eased factor, so the
				// pull starts weak and lands exactly on the target when progress reaches 1.
				x = Mathf.Lerp(x,_destX,factor);
				y = Mathf.Lerp(y,_destY,factor);
				
				scale = Mathf.Lerp(scale,_scaleDest,factor);
				
				if(_progress >= 1) obsolete = true;
			}
			break;
			case CoinStates.CoinState_Attracting:
			{
				// At 1.5 per second the field position reaches the destination after about 0.67 s.
				// Nothing in this state retires the coin.
				_progress += time*1.5f;
				
				float baseX = _baseX;
				float baseY = _baseY;
			
				if(_amplitudeX > 0 || _amplitudeY > 0)
				{
					_rotationOffset += _rotationSpeed * time;
					
					baseX = _baseX + Mathf.Cos(_rotationOffset * Mathf.PI * 2.0f) * _amplitudeX;
					baseY = _baseY + ( Mathf.Sin ( _rotationOffset * Mathf.PI * 2.0f ) * _amplitudeY );
				}
				
				float factor = NMMath.EaseInCubic(_progress);
				
				_fieldX = Mathf.Lerp(baseX,_destX,factor);
				_fieldY = Mathf.Lerp(baseY,_destY,factor);
				
				base.Update (time,offsetX,offsetY);
			}
			break;
		}
	}
	
	public float amplitudeX
	{
		get{return _amplitudeX;}
		set{_amplitudeX = value;}
	}
	
	public float amplitudeY
	{
		get{return _amplitudeY;}
		set{_amplitudeY = value;}
	}
	
	public float rotationOffset
	{
		get {return _rotationOffset;}
		set{_rotationOffset = value;}
	}
	
	public float baseX
	{
		get{return _baseX;}
		set{_baseX = value;}
	}
	
	public float baseY
	{
		get{return _baseY;}
		set{_baseY = value;}
	}
	
	public float baseSpeed
	{
		get{return _baseSpeed;}
		set{_baseSpeed = value;}
	}
	
	public float destX
	{
		get{return _destX;}
		set
		{
			_destX = value;
		}
	}
	
	public float destY
	{
		get{return _destY;}
		set{_destY = value;}
	}
	
	public CoinStates state
	{
		get{return _state;}
		set
		{
			_state = value;
			
			// Progress restarts so each state's easing begins from 0.
			_progress = 0;
		}
	}
	
	public float scaleDest
	{
		get{return _scaleDest;}
		set{_scaleDest = value;}
	}
	
	public Vector2 velocity
	{
		get{return _velocity;}
		set{_velocity = value;}
	}
	
	public float speed
	{
		get{return _speed;}
		set {_speed = value;}
	}
	

	public Trail trail
	{
		get{return _trail;}
		set{_trail = value;}
	}
	
	public CoinGroup coinGroup
	{
		get{return _coinGroup;}
		set{_coinGroup = value;}
	}
	
	public uint coinValue
	{
		get{return _coinValue;}
		set 
		{
			_coinValue = value;
			
			// Values other than 1 to 3 keep the current sprite.
			switch(_coinValue)
			{
				case 1: SetElementByName("Coin_0");break;
				case 2: SetElementByName("Coin_1");break;
				case 3: SetElementByName("Coin_2");break;
			}
		}
	}
	
	public uint fakeValue
	{
		get{return _fakeValue;}
		set{_fakeValue = value;}
	}
	
	public float rotationSpeed
	{
		get{return _rotationSpeed;}
		set{_rotationSpeed = value;}
	}
}
