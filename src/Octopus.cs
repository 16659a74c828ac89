/*
 * An octopus obstacle that cycles between swimming up and sinking back toward baseY, blinking at
 * random. Update adds the frame time to the state progress, clamped to 0..1, and eases the field
 * height for the current state. When progress reaches 1 it switches state, so each phase lasts
 * about one second. Other code can read the state and progress. Touch only sets the touched flag
 * and adds a 0.3 s blink.
 */
using System;
using UnityEngine;

public class Octopus : ActorContainer
{
	private FSprite _body;
	private FSprite _blink;
	
	private float _baseY;

	private OctopusStates _state;
	private float _stateProgress;	
	private float _amplitude;
	
	private float _blinkTime;
	private float _nextBlinkIn;
	
	public bool touched;
	
	public Octopus() : base(ActorTypes.Octopus)
	{
		_body = new FSprite("Octopus_Normal");
		AddChild(_body);

		_blink = new FSprite("Octopus_Blink");
		AddChild(_blink);
		_blink.isVisible = false;

		_amplitude = Defines.OCTOPUS_AMPLITUDE;
		
		_useCollisionCircle1 = true;
		_collisionCircle1.x = 0;
		_collisionCircle1.y = 5;
		_collisionRadius1 = width * 0.3f;
		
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
		// A random start progress stops octopuses reset together from pulsing in step.
		_stateProgress = NMRandom.Float(1);
	
		touched = false;
	
		base.Reset();
	}

	public void Touch()
	{
		touched = true;

		_blinkTime += 0.3f;
	}

	private void SwimUp()
	{
		_state = OctopusStates.Up;
		_stateProgress = 0;
		// Swapping the body element shows the Up pose while rising. FallDown restores the normal
		// pose.
		_body.element = Futile.atlasManager.GetElementWithName("Octopus_Up");
	}
	
	private void FallDown()
	{
		_state = OctopusStates.Down;
		_stateProgress = 0;
		_body.element = Futile.atlasManager.GetElementWithName("Octopus_Normal");
	}
	
	public override void Update(float time, float offsetX, float offsetY)
	{
		_stateProgress += time;
		_stateProgress = Mathf.Clamp01(_stateProgress);
		
		switch(_state)
		{
		case OctopusStates.Up:
			// Rises from baseY to baseY plus _amplitude, fast at first and then slowing.
			_fieldY = NMMath.Lerp_ease(_baseY, _baseY + _amplitude, _stateProgress, EaseMethods.easeMethodOutCubic);
			
			if(_stateProgress >= 1)
			{
				FallDown();
			}
			break;
		case OctopusStates.Down:
			_fieldY = NMMath.Lerp_ease(_baseY + _amplitude, _baseY, _stateProgress, EaseMethods.easeMethodInOutSine);
			
			// Sways only while sinking. At progress 1 the angle is sin(5)*10, about -9.6 degrees,
			// and it keeps that angle through the next rise.
			rotation = Mathf.Sin(_stateProgress * 5) * 10;
			
			if(_stateProgress >= 1)
			{
				SwimUp();
			}
			break;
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

		base.Update(time, offsetX, offsetY);
	}
	
	public OctopusStates state { get { return _state; } }
	public float stateProgress { get { return _stateProgress; } }
	
	public float baseY
	{
		get { return _baseY; }
		set { _baseY = value; }
	}
	
	public override float width { get { return _body.width; } }
	public override float height { get { return _body.height; } }
}
