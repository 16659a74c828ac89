/*
 * Lays elements out in one row container and scrolls the row so the selected element sits at x 0.
 * Next and Prev pick a new index and start an eased slide of about a quarter second, driven by an
 * update listener. SelectionChangeStarted fires when the index is picked, and SelectionChanged
 * fires when the slide ends. Destroy stops the listener and empties the row.
 */
using System.Collections.Generic;
using UnityEngine;

// A row of elements with the selected one in the middle; Next and Prev slide it, wrapping around
public class Carousel : FContainer
{
	public delegate void CarouselEventHandler(Carousel carousel);

	public event CarouselEventHandler SelectionChangeStarted;
	public event CarouselEventHandler SelectionChanged;

	private const float FADE_DISTANCE = 140;

	private List<CarouselElement> _elements;
	private FContainer _row;

	private int _selected;
	private bool _moving;
	private float _moveProgress;
	private float _startX;
	private float _destX;

	public Carousel(List<CarouselElement> elements, int selected, int spacing)
	{
		_elements = elements;
		_selected = selected;

		_row = new FContainer();
		AddChild(_row);

		float x = 0;
		for (int i = 0; i < _elements.Count; i++)
		{
			// Neighbouring edges are spacing apart. For example, widths 100 and 60 with spacing 20
			// put the second centre at 50+20+30 = 100.
			if (i > 0) x += _elements[i - 1].width * 0.5f + spacing + _elements[i].width * 0.5f;

			_elements[i].x = x;
			_row.AddChild(_elements[i]);
		}

		// The constructor requires a non-empty list and a valid selected index.
		_row.x = -_elements[_selected].x;
		UpdateElements();

		ListenForUpdate(Update);
	}

	public void Destroy()
	{
		RemoveListenForUpdate();
		_row.RemoveAllChildren();
	}

	public void Next()
	{
		Select(_selected + 1);
	}

	public void Prev()
	{
		Select(_selected - 1);
	}

	public CarouselElement GetElement(int idx)
	{
		return _elements[idx];
	}

	private void Select(int idx)
	{
		_selected = NMMath.Wrap(idx, _elements.Count);

		// The slide starts from the row's current x, so a new pick in the middle of a slide
		// continues smoothly from where the row is.
		_startX = _row.x;
		_destX = -_elements[_selected].x;
		_moveProgress = 0;
		_moving = true;

		if (SelectionChangeStarted != null)
		{
			SelectionChangeStarted(this);
		}
	}

	// Time.smoothDeltaTime is the frame time that FishMain.time is set from
	private void Update()
	{
		if (!_moving) return;

		// Progress grows by 4 per second, so a slide lasts about 0.25 s.
		_moveProgress = Mathf.Min(_moveProgress + Time.smoothDeltaTime * 4, 1);
		_row.x = NMMath.Lerp_ease(_startX, _destX, _moveProgress, EaseMethods.easeMethodOutCubic);
		UpdateElements();

		if (_moveProgress >= 1)
		{
			_moving = false;

			if (SelectionChanged != null)
			{
				SelectionChanged(this);
			}
		}
	}

	// Elements fade out away from the middle
	private void UpdateElements()
	{
		foreach (CarouselElement element in _elements)
		{
			// An element 70 px from the middle gets alpha 0.5, and at 140 px or more it is hidden.
			element.alpha = 1 - Mathf.Abs(_row.x + element.x) / FADE_DISTANCE;
			element.isVisible = element.alpha > 0;
		}
	}

	public int Count
	{
		get { return _elements.Count; }
	}

	public int selected
	{
		get { return _selected; }
	}
}
