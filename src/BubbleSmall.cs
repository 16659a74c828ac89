/*
 * Moves a small bubble by a velocity that decays 2% each frame while gaining speed along positive
 * Y. Optionally it wobbles around baseX instead of drifting sideways. It shrinks to nothing once
 * its life drops below one second or it reaches waterLineY. It becomes obsolete when its life runs
 * out or it leaves the left edge.
 */
using UnityEngine;

public class BubbleSmall : Actor
{
	private Vector2 _dir;
	private float _life = 0;
	private float _waterLineY = 0;
	
	private float _speed = 0;
	
	
	private float _baseX;
	
	private bool _doWobble = false;
	
	public BubbleSmall(string elementName = "Bubble_Small") : base(elementName,ActorTypes.Bubble_Small)
	{
		_waterLineY = 0;
		_doWobble = false;
		
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
		
		Reset();
	}
	
	public override void Reset ()
	{
		_life = NMRandom.Range(3f,6f);
		_speed = NMRandom.Range(180f,250f);
		
		base.Reset();
	}
	
	public override void Update (float time, float offsetX, float offsetY)
	{
		if(_doWobble)
		{
			// The wobble uses real time since startup rather than the game time step, and its
			// amplitude is 10% of the width.
			_fieldX = _baseX + Mathf.Cos(Time.realtimeSinceStartup * 5) * width*0.1f;
		}
		else
		{
			_fieldX += _dir.x * FishMain.time;
		}
		_fieldY += _dir.y * FishMain.time;
		
		_dir.x *= 0.98f;
		_dir.y *= 0.98f;
		
		// Adds speed per second to the Y velocity each frame, so the bubble keeps accelerating in
		// positive Y.
		_dir.y += _speed * FishMain.time;
		
		_life -= FishMain.time;
		
		if(_life < 1 || _fieldY >= _waterLineY)
		{
			scale -= FishMain.time*3;
			
			// Scale is clamped at zero so it does not turn negative while the bubble lingers.
			if(scale < 0) scale = 0;
		}
		
		base.Update (time, offsetX, offsetY);
		
		if(_life <= 0 || x + width < -Futile.screen.halfWidth) obsolete = true;
	}
	
	public virtual float speed
	{
		set{_speed = value;}
	}
	
	public virtual Vector2 dir
	{
		get {return _dir;}
		
		set{_dir = value;}
	}
	
	public virtual float life
	{
		get {return _life;}
		
		set{_life = value;}
	}
	
	public virtual float baseX
	{
		get {return _baseX;}
		set {_baseX = value;}
	}
	public virtual bool doWobble
	{
		get {return _doWobble;}
		set {_doWobble = value;}
	}
	public virtual float waterLineY
	{
		get {return _waterLineY;}
		set {_waterLineY = value;}
	}
}
