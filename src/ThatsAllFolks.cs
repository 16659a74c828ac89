/*
 * Draws an iris effect: a tinted "Hole" sprite whose scale is animated, framed by four solid
 * rectangles of the same colour that follow the hole's edges. Together they cover everything
 * outside the hole. Update advances progress by the time it is given, and callers poll
 * JustEnteredRestState and done to react to the phases.
 */
using UnityEngine;

public class ThatsAllFolks : FContainer
{
	private float _oldProgress;
	private float _progress;
	private float _minScale;
	private float _restScale = 1.5f;
	private float _maxScale = 5;
	private bool _done;
	
	private FSprite _hole;
	private FSprite _blankTop;
	private FSprite _blankBottom;
	private FSprite _blankLeft;
	private FSprite _blankRight;

	//---------------------------------------------------------------------------
	public ThatsAllFolks(Color color)
	{
		AddChild(_hole = new FSprite("Hole"));
		_hole.color = color;
		
		AddChild(_blankTop = new FSprite(Futile.whiteElement));
		_blankTop.color = color;
		_blankTop.anchorX = 0.5f;
		_blankTop.anchorY = 0f;
		// The top and bottom covers are twice the screen width so they also fill the corners
		// beside the side covers.
		_blankTop.width = Futile.screen.width * 2;
		_blankTop.height = Futile.screen.height;

		AddChild(_blankBottom = new FSprite(Futile.whiteElement));
		_blankBottom.color = color;
		_blankBottom.anchorX = 0.5f;
		_blankBottom.anchorY = 1f;
		_blankBottom.width = Futile.screen.width * 2;
		_blankBottom.height = Futile.screen.height;
		
		AddChild(_blankLeft = new FSprite(Futile.whiteElement));
		_blankLeft.color = color;
		_blankLeft.anchorX = 1f;
		_blankLeft.anchorY = 0.5f;
		_blankLeft.width = Futile.screen.width;
		_blankLeft.height = Futile.screen.height;
		
		AddChild(_blankRight = new FSprite(Futile.whiteElement));
		_blankRight.color = color;
		_blankRight.anchorX = 0f;
		_blankRight.anchorY = 0.5f;
		_blankRight.width = Futile.screen.width;
		_blankRight.height = Futile.screen.height;

		// Update(0) places the covers around the hole before the first frame. Progress stays 0, so
		// the hole starts at _maxScale.
		Update(0);
	}

	//---------------------------------------------------------------------------
	public bool JustEnteredRestState()
	{
		// True only for the one update where progress crosses 1, for example going from 0.98 to
		// 1.01.
		return (_oldProgress < 1 && _progress >= 1);
	}

	//---------------------------------------------------------------------------
	public void Update(float time)
	{

		_oldProgress = _progress;
		
		_progress += time;
		
		// Timeline by summed time. From 0 to 1 the hole shrinks from 5 to 1.5 with a sine ease,
		// and from 1 to 1.5 it holds. From 1.5 to 2 it eases from the rest scale toward _minScale,
		// with the input doubled so EaseInBack sees 0 to 1. After 2 the scale is zero.
		if (_progress < 1)
		{
			_hole.scale = NMMath.Lerp(_maxScale, _restScale, NMMath.EaseOutSine(_progress));
		}
		else if (_progress < 1.5f)
		{
			//Stay a little at the rest scale:
			_hole.scale = _restScale;
		}
		else if (_progress < 2)
		{
			_hole.scale = NMMath.Lerp(_restScale, _minScale, NMMath.EaseInBack((_progress - 1.5f) * 2));
		}
		else
		{
			_hole.scale = 0;
			
			//Stay a little when the page is scrolling:
			if (_progress > 2.1f)
			{
				// Past 2.1, progress jumps to 2.5 and done is set. Later calls stay above 2.1, so
				// done remains true.
				_progress = 2.5f;
				_done = true;
			}
		}

		// Clamps any negative scale produced by the easing to zero.
		if (_hole.scale < 0)	_hole.scale = 0;
		
		//CROPPING
		_blankTop.y = _hole.height * 0.5f;
		_blankBottom.y = -_hole.height * 0.5f;
		
		_blankLeft.x = -_hole.width * 0.5f;
		_blankLeft.height = _hole.height;
		
		_blankRight.x = _hole.width * 0.5f;
		_blankRight.height = _hole.height;
	}
	
	//---------------------------------------------------------------------------
	public bool done
	{
		get { return _done; }
	}
}
