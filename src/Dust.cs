/*
 * Animates a dust puff over a random lifetime of half a second to one second. It fades in during
 * the first tenth, spins at a random rate, and scales from size toward 0.5 while fading out on a
 * steep quintic ease, then retires. Set size before the first Update, because Reset leaves it
 * unchanged.
 */
using System;
using UnityEngine;

public class Dust : Actor
{
	float _progress;
	float _rotationSpeed;
	float _size;
	float _speed;
	float _appear;
	
	public Dust() : base("Dust",ActorTypes.Dust)
	{
		visibilityBehaviour = ActorVisibilityBehaviour.AddRemoveFromLayer;
		
		Reset();
	}
	
	public override void Reset ()
	{
		_progress = 0;
		_speed = NMRandom.Range(1f,2f);
		
		_rotationSpeed = NMRandom.Range(-180,180);
		
		_appear = 0;
		
		base.Reset();
	}

	public override void Update (float time, float offsetX, float offsetY)
	{
		_progress += FishMain.time*_speed;
		
		_appear = Mathf.Lerp(0,1,Mathf.Clamp01(_progress*10));
		
		scale = Mathf.Lerp(_size,0.5f, NMMath.EaseInQuint (_progress));
		rotation += _rotationSpeed * FishMain.time;
		alpha = Mathf.Lerp(_appear,0, NMMath.EaseInQuint (_progress));
		
		if(_progress >= 1) _obsolete = true;
		
		base.Update (time, offsetX, offsetY);
	}
	
	public float size
	{
		get{return _size;}
		set{_size = value;}
	}
}
