/*
 * A swordfish attack in two phases. In Warning, the warning sprites sit at screenX and track the
 * fry's height with a stiff spring while they fade in, blink and fade out over 2.5 s. Then the
 * body and tail are added, the fish is placed 600 units ahead of the fry and a zoom sound plays.
 * In Normal and Touched it closes on the fry faster as the fry's extra speed grows, following its
 * height with a weaker spring. Reset returns it to Warning, and fry must be set before Update.
 */
using UnityEngine;

public class Swordfish : ActorContainer
{
	private FSprite _warning1;
	private FSprite _warning2;
	
	private FSprite _tail;
	private FSprite _body;
	
	private float _distance;
	private float _speed;
	
	private float _forceY;
	private float _dirY;
	
	private SwordfishStates _state;
	private float _stateProgress;	

	public Fry fry;
	public float screenX;
	
	public Swordfish() : base(ActorTypes.Swordfish)
	{
		_tail = new FSprite("Swordfish_Tail");
		_tail.x = 40;		
		_tail.y = -2;		
		_tail.anchorX = 0;

		_body = new FSprite("Swordfish");
		
		_warning1 = new FSprite("Swordfish_Warning_0");
		
		_warning2 = new FSprite("Swordfish_Warning_1");
		
		_useCollisionCircle1 = true;
		_collisionCircle1.x = 0;
		_collisionCircle1.y = 5;
		_collisionRadius1 = height * 0.4f;
		
		_useCollisionRect = true;
		_collisionRect.x = width * -0.45f;
		_collisionRect.y = height * -0.2f;
		_collisionRect.width = width * 0.95f;
		_collisionRect.height = height * 0.2f;
		
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
		
		Reset();
	}

	public override bool IsInRect(float left, float right, float top, float bottom)
	{
		return true;
	}

	public override void Reset()
	{
		_distance = 600;
		_speed = 1000;
		
		_state = SwordfishStates.Warning;
		_stateProgress = 0;
		
		_body.RemoveFromContainer();
		_tail.RemoveFromContainer();
		
		AddChild(_warning1);
		AddChild(_warning2);
		
		_warning1.alpha = 0;
		_warning2.alpha = 0;
		
		_forceY = 0;
		_dirY = 0;
		
		// Parks the swordfish far below the screen until the first Update positions it.
		y = -Futile.screen.height * 10;
		
		base.Reset();
	}

	public void Touch()
	{
		// Touched moves exactly like Normal. Other code can read the change through state.
		_state = SwordfishStates.Touched;
		_stateProgress = 0;
	}

	public override void Update(float time, float offsetX, float offsetY)
	{
		switch (_state) 
		{
		case SwordfishStates.Warning:
			_stateProgress += time * 0.4f;
			
			// Springs toward the fry's height ten times more stiffly than in the attack phase,
			// with vertical speed capped at 100.
			_forceY = (fry.fieldY - _fieldY) * 3;
			_dirY += _forceY * time;
			
			_dirY = Mathf.Clamp(_dirY, -100, 100);
			
			_fieldY += _dirY * time;
	
			if(_fieldY > -Defines.OBSTACLE_SPACING)
			{
				_fieldY = -Defines.OBSTACLE_SPACING;
			}
	
			// Positioned in screen space, so the warning stays at screenX whatever the camera's
			// horizontal offset.
			x = screenX - _warning1.width * 1.1f;
			y = _fieldY - offsetY;
			
			if(_stateProgress <= 0.5f)//0 - 0.5

			{
				_warning1.alpha = NMMath.EaseOutQuint(_stateProgress * 2);
			}
			
			if(_stateProgress > 0.5f)//0.5 - 1
			{
				float blink = Mathf.Sin(_stateProgress * _stateProgress * 50);
				blink = Mathf.Clamp01(blink);
				_warning2.alpha = blink;
			}
			
			if(_stateProgress > 0.9f)//0.9 - 1
			{
				// Fade-out factor: at progress 0.95 this is 0.5, which halves warning1 and copies
				// it to warning2.
				float progress = (_stateProgress - 0.9f) * 10;
				_warning1.alpha = _warning1.alpha * (1 - progress);
				_warning2.alpha = _warning1.alpha;
			}
			
			if(_stateProgress >= 1)
			{
				AddChild(_tail);
				AddChild(_body);

				_fieldX = fry.fieldX + _distance;
				base.Update(time, offsetX, offsetY);
				
				_dirY = 0;
				
				_state = SwordfishStates.Normal;
				_stateProgress = 0;
				
				SoundPlayer.instance.PlaySound("Swordfish_Zoom", 1.0f, SoundPlayer.instance.CalcVolume(fry, _fieldX, _fieldY));
			}
			break;
		case SwordfishStates.Touched:
		case SwordfishStates.Normal:
			// The base of 1000 per second grows with the fry's extra speed. With ratio times
			// fraction 0.5 it is 1500, which covers the 600-unit start gap in 0.4 s.
			float speed = _speed + _speed * fry.extraSpeedRatio * fry.extraSpeedFrac;
			
			_distance -= speed * time;
			// The position is kept relative to the fry, so the gap shrinks at this speed however
			// fast the fry moves.
			_fieldX = fry.fieldX + _distance;
			
			_forceY = (fry.fieldY - _fieldY) * 0.3f;
			_dirY += _forceY * time;
			
			_dirY = Mathf.Clamp(_dirY, -100, 100);
			
			_fieldY += _dirY * time;
			
			base.Update(time, offsetX, offsetY);
	
			break;
		}
		
		_tail.rotation = Mathf.Sin(Time.realtimeSinceStartup * 5) * 10;
	}
	
	public SwordfishStates state { get { return _state; } }
	
	public override float width { get { return _body.width; } }
	public override float height { get { return _body.height; } }
}
