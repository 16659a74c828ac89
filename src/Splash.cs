/*
 * Each Update pulls the drop toward the water line from whichever side it is on, moves it, and
 * fades it out over 0.8 seconds (1 / FADE_SPEED). It marks itself obsolete when it crosses the
 * water line or has fully faded.
 */
using UnityEngine;

// A drop of water thrown up where something crosses the surface; done once it is back
public class Splash : Actor
{
	private const float FADE_SPEED = 1.25f;
	private const float PULL = 1500f;

	private float _dirX;
	private float _dirY;
	private float _waterY;
	private float _progress;

	public Splash() : base("Splash", ActorTypes.Splash)
	{
		visibilityBehaviour = ActorVisibilityBehaviour.AddRemoveFromLayer;

		Reset();
	}

	public override void Reset()
	{
		_dirX = 0;
		_dirY = 0;
		_progress = 0;
		alpha = 1;

		base.Reset();
	}

	public override void Update(float time, float offsetX, float offsetY)
	{
		bool above = _fieldY > _waterY;

		_dirY += (above ? -PULL : PULL) * time;

		_fieldX += _dirX * time;
		_fieldY += _dirY * time;

		_progress += time * FADE_SPEED;
		alpha = 1f - Mathf.Clamp01(_progress);

		// Comparing against the side taken before the move catches the frame the drop crosses
		// _waterY; a drop starting exactly on the line counts as below, so any upward move ends it
		// at once.
		if(_fieldY > _waterY != above || _progress >= 1f)
		{
			_obsolete = true;
		}

		base.Update(time, offsetX, offsetY);
	}

	public float dirX
	{
		get { return _dirX; }
		set { _dirX = value; }
	}

	public float dirY
	{
		get { return _dirY; }
		set { _dirY = value; }
	}

	public float waterY
	{
		get { return _waterY; }
		set { _waterY = value; }
	}
}
