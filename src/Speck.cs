/*
 * A speck that drifts left at a speed picked on each Reset, between 200 and 400 units per second.
 * It bobs around baseY by up to six times its own height.
 */
using System;
using UnityEngine;

public class Speck : Actor
{
	private float _baseY;
	
	private float _floatProgress;
	
	private float _speedX;
	
	public Speck () : base ("Speck", ActorTypes.Speck)
	{
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;
	}
	
	public override void Reset()
	{
		_speedX = NMRandom.Range(-200, -400);
		base.Reset();
	}
	
	public override void Update(float time, float offsetX, float offsetY)
	{
		_floatProgress += FishMain.time * 2.5f;
		_fieldX += _speedX * FishMain.time;
		_fieldY = _baseY + Mathf.Cos(_floatProgress) * 6 * height;
		
		base.Update(time, offsetX, offsetY);
	}
	
	public float baseY
	{
		get { return _baseY; }
		set { _baseY = value; }
	}
	
	public float speedX
	{
		get { return _speedX; }
		set { _speedX = value; }
	}
}
