/*
 * A background star that loops forever. It scrolls with the camera at SPACE_SPEED parallax. Once
 * it is more than its own width past the left edge, it jumps ahead by modX with a new random
 * height, scale and spin.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class Star : Actor
{
	private float _modX;
	private float _minY;
	private float _maxY;
	
	private float _rotationSpeed;
	
	public Star(float modX, float minY, float maxY) : base("Star", ActorTypes.Star)
	{
		_modX = modX;
		_minY = minY;
		_maxY = maxY;
		
		_fieldX = NMRandom.Range(0, _modX);
		_fieldY = NMRandom.Range(_minY, _maxY);
		
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
	}

	public override void Update(float time, float offsetX, float offsetY)
	{
		rotation += _rotationSpeed * FishMain.time;
		
		base.Update(time, offsetX * Defines.SPACE_SPEED, offsetY);
		
		// Clears the obsolete flag after the base update, so the star is kept instead of removed.
		_obsolete = false;
		
		if(x < -Futile.screen.halfWidth - element.sourceSize.x)
		{
			_fieldX += _modX;
			_fieldY = NMRandom.Range(_minY, _maxY);
			
			scale = NMRandom.Range(0.5f, 1);
			
			// Until the first wrap, _rotationSpeed is 0 and the star does not spin.
			_rotationSpeed = NMRandom.Range(-50, 50);
		}
	}
}
