/*
 * A splat sprite. Reset picks a random scale, rotation and speed, and starts it invisible. Update
 * moves progress forward by time × speed: up to 0.05 the sprite flies from base to dest while
 * fading in and growing, then it fades out, stretches and drifts down.
 */
using UnityEngine;

public class Splat : FSprite
{
	public float baseScale;
	public float baseX;
	public float baseY;
	public float destX;
	public float destY;
		
	private float _progress;
	private float _speed;
		
	public Splat() : base ("Splat")
	{
		Reset();
	}
	
	public void Reset()
	{
		baseScale = NMRandom.Range(1f,2f);
		scale = baseScale;
		rotation = NMRandom.Float(360);
		_speed = NMRandom.Range(0.2f, 0.25f);
		alpha = 0.0f;
		_progress = 0;
	}
	
	public void Update(float time)
	{
		_progress += time * _speed;
		if(_progress< 0.05f)
		{
			float k = _progress * 20;
			x = NMMath.Lerp_ease(baseX, destX, k, EaseMethods.easeMethodInQuint);
			y = NMMath.Lerp_ease(baseY, destY, k, EaseMethods.easeMethodInQuint);
			alpha = NMMath.Lerp_ease(0, 1, k, EaseMethods.easeMethodInQuint);
			scale = NMMath.Lerp_ease(0, baseScale, k, EaseMethods.easeMethodOutCubic);
		}
		else
		{
			// 1.0526 is about 1/0.95, so k goes from 0 to 1 as progress goes from 0.05 to 1.
			float k = (_progress - 0.05f) * 1.0526f;
			alpha = NMMath.Lerp_ease(1, 0, k, EaseMethods.easeMethodInQuint);
			_scaleY += time*0.1f;
			y-= time*15;
		}
	}
	
	public float progress { get { return _progress;}}
}
