/*
 * Points are stored newest first and capped at _length, so AddPoint prepends and Trim drops the
 * oldest. StartRemove fixes _length at the current count; after that, each Update shortens the
 * trail and scales alpha by the fraction left.
 */
using System.Collections.Generic;
using UnityEngine;

// The ribbon behind the fish or a power-up: after StartRemove it loses a point a frame while it fades
public class Trail : FSprite
{
	private List<Vector2> _points = new List<Vector2>();
	private int _length;
	private int _removeFromCount;

	private TrailStates _state;
	private float _baseAlpha = 1f;

	public int fadeOutPoints;
	public float trailWidth;
	public float expandSpeed;

	public Trail(string elementName, int maxPoints, Vector2 start, float tailScale)
	{
		_length = maxPoints;

		Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), maxPoints - 1);
		_state = TrailStates.TrailState_Default;

		AddPoint(start.x, start.y);
	}

	public void AddPoint(float x, float y)
	{
		_points.Insert(0, new Vector2(x, y));
		Trim();
	}

	// Keeps the newest _length points
	private void Trim()
	{
		while(_points.Count > _length)
		{
			_points.RemoveAt(_points.Count - 1);
		}
	}

	public void Update(float offsetX, float offsetY)
	{
		if(_state == TrailStates.TrailState_Removing)
		{
			_length--;
			Trim();

			// Worked case: removal starting from 20 points gives _length 15 after 5 updates and
			// alpha = baseAlpha * 15 / 20 = 0.75 * baseAlpha; Max keeps alpha from going negative.
			alpha = _baseAlpha * Mathf.Max(0, _length) / _removeFromCount;

			if(_length < 2)
			{
				_state = TrailStates.TrailState_Obsolete;
			}
		}
	}

	public void StartRemove()
	{
		_length = _points.Count;
		_removeFromCount = Mathf.Max(1, _length);
		_state = TrailStates.TrailState_Removing;
	}

	public TrailStates state
	{
		get { return _state; }
	}

	public float baseAlpha
	{
		get { return _baseAlpha; }
		set { _baseAlpha = value; }
	}
}
