/*
 * Steps a crab through a bubble cycle. ReleaseBubble moves it from Waiting into a short Delay;
 * Idle then hides the bubble, and Blowing grows it with an overshooting ease before returning to
 * Waiting. The bubble is kept just above the body and counter-rotated so it stays upright.
 */
using UnityEngine;

public class Crab : ActorContainer
{
	FSprite _body;
	FSprite _bubble;
	
	CrabStates _state;
	
	float _stateProgress;
	
	public Crab() : base(ActorTypes.Crab)
	{
		AddChild(_bubble = new FSprite("Bubble"));
		AddChild(_body = new FSprite("Crab"));
		_body.anchorY = 0;
		
		Reset();
	}
	
	public override void Reset ()
	{
		_state = CrabStates.Waiting;
		
		_bubble.scale = 0.0f;
		
		base.Reset();
	}
	
	public void ReleaseBubble()
	{
		// Ignored unless the crab is waiting, so repeated calls don't restart the cycle.
		if (_state == CrabStates.Waiting)
		{
			_bubble.scale = 0.0f;
			_state = CrabStates.Delay;
			_stateProgress = 0.0f;
		}
	}
	
	public override void Update (float time, float offsetX, float offsetY)
	{
		
		_bubble.x = 35;
		_bubble.y = _body.height * 0.5f - 2 + _bubble.height *0.5f;
		
		_bubble.rotation = -rotation;
		
		switch( _state)
		{
			case CrabStates.Idle:
			{
				_bubble.scale = 0;
				_state = CrabStates.Blowing;
				_stateProgress = 0;
			}
			break;
			case CrabStates.Blowing:
			{
				// Blowing takes about 0.77 s, and Delay, at 5 per second, takes about 0.2 s.
				_stateProgress += time*1.3f;
			
				_stateProgress = Mathf.Clamp01(_stateProgress);
				_bubble.scale = NMMath.EaseOutBack(_stateProgress);
			
				if(_stateProgress >= 1)
				{
					_state = CrabStates.Waiting;
					_stateProgress = 0;
				}
			}
			break;
			case CrabStates.Waiting:
			{
				
			}
			break;
			case CrabStates.Delay:
			{
				_stateProgress += time*5;
				_stateProgress = Mathf.Clamp01(_stateProgress);
				if(_stateProgress >= 1)
				{
					_state = CrabStates.Idle;
					_stateProgress = 0;
				}
			}
			break;
		}
		
		// The margin includes both the body and bubble widths, so neither is visible when the crab
		// is retired.
		if(x - offsetX + _body.width + _bubble.width < -Futile.screen.halfWidth) _obsolete = true;
	}
	
	override public bool IsInRect (float left, float right, float top, float bottom)
	{
		// Always true, so visibility checks never cull the crab.
		return true;
	}
	
	public CrabStates state
	{
		get{return _state;}
	}
	
	public float bubbleX
	{
		get{return _bubble.x;}
	}
	
	public float bubbleY
	{
		get{return _bubble.y;}
	}
}
