using System.Collections.Generic;
using UnityEngine;

// The ribbon behind the fish or a power-up: the owner adds its field position every frame, the newest point
// first, and the ribbon keeps the last maxPoints of them. Its width goes from trailWidth at the head to
// trailWidth * tailScale at the tail, each point widens by expandSpeed points a second as it ages, and the last
// fadeOutPoints points fade out. After StartRemove the ribbon still follows its owner but keeps a point less
// each frame while it fades, and is obsolete once it is shorter than two points.
public class Trail : FSprite
{
	private int _maxPoints;
	private float _tailScale;
	private List<Vector2> _points = new List<Vector2>();
	private List<float> _expansions = new List<float>();
	private Vector2[] _trailVertices;
	private float _offsetX;
	private float _offsetY;
	private int _length;
	private int _removeFromCount;

	private TrailStates _state;
	private int _fadeOutPoints;
	private float _trailWidth;
	private float _expandSpeed;
	private float _baseAlpha = 1f;

	public Trail(string elementName, int maxPoints, Vector2 start, float tailScale)
	{
		_maxPoints = maxPoints;
		_length = maxPoints;
		_tailScale = tailScale;

		Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _maxPoints - 1);
		_isAlphaDirty = true;
		UpdateLocalVertices();
		_trailVertices = new Vector2[(_maxPoints - 1) * 4];

		_trailWidth = element.sourceSize.y;
		_state = TrailStates.TrailState_Default;

		AddPoint(start.x, start.y);
	}

	public void Refresh()
	{
		_isMeshDirty = true;
	}

	public void AddPoint(float x, float y)
	{
		_points.Insert(0, new Vector2(x, y));
		_expansions.Insert(0, 0f);
		Trim();
		Refresh();
	}

	// Keeps the newest _length points
	private void Trim()
	{
		while(_points.Count > _length)
		{
			_points.RemoveAt(_points.Count - 1);
			_expansions.RemoveAt(_expansions.Count - 1);
		}
	}

	// The offsets of the field: the points are drawn at their field position less the offset
	public void Update(float offsetX, float offsetY)
	{
		_offsetX = offsetX;
		_offsetY = offsetY;

		for(int i = 0; i < _expansions.Count; i++)
		{
			_expansions[i] += _expandSpeed * Time.smoothDeltaTime;
		}

		if(_state == TrailStates.TrailState_Removing)
		{
			_length--;
			Trim();

			alpha = _baseAlpha * Mathf.Max(0, _length) / _removeFromCount;

			if(_length < 2)
			{
				_state = TrailStates.TrailState_Obsolete;
			}
		}

		Refresh();
	}

	public void StartRemove()
	{
		_length = _points.Count;
		_removeFromCount = Mathf.Max(1, _length);
		_state = TrailStates.TrailState_Removing;
	}

	// Half the ribbon's width at point i (0 = the head)
	private float HalfWidth(int i)
	{
		float t = _maxPoints > 1 ? (float)i / (_maxPoints - 1) : 0f;
		return (_trailWidth * Mathf.Lerp(1f, _tailScale, t) + _expansions[i]) * 0.5f;
	}

	// The fade of point i: 1, falling to 0 over the last fadeOutPoints points
	private float Fade(int i)
	{
		int fromTail = _points.Count - 1 - i;
		return _fadeOutPoints > 0 ? Mathf.Clamp01((float)fromTail / _fadeOutPoints) : 1f;
	}

	public override void PopulateRenderLayer()
	{
		if(_isOnStage && _firstFacetIndex != -1)
		{
			_isMeshDirty = false;

			int index = _firstFacetIndex * 4;
			int nrOfSegments = _maxPoints - 1;

			for(int i = 0; i < nrOfSegments; i++)
			{
				if(i + 1 >= _points.Count)
				{
					// Unused segments shrink to nothing
					for(int v = 0; v < 4; v++) _trailVertices[i * 4 + v] = Vector2.zero;
					continue;
				}

				Vector2 p1 = new Vector2(_points[i].x - _offsetX, _points[i].y - _offsetY);
				Vector2 p2 = new Vector2(_points[i + 1].x - _offsetX, _points[i + 1].y - _offsetY);
				Vector2 normal = new Vector2(p1.y - p2.y, p2.x - p1.x).normalized;
				float w1 = HalfWidth(i);
				float w2 = HalfWidth(i + 1);

				_trailVertices[i * 4] = p1 + normal * w1;
				_trailVertices[i * 4 + 1] = p2 + normal * w2;
				_trailVertices[i * 4 + 2] = p2 - normal * w2;
				_trailVertices[i * 4 + 3] = p1 - normal * w1;
			}

			Color[] colors = _renderLayer.colors;
			Vector3[] vertices = _renderLayer.vertices;
			Vector2[] uvs = _renderLayer.uvs;
			float uvWidth = _element.uvTopRight.x - _element.uvTopLeft.x;

			for(int i = 0; i < nrOfSegments; i++)
			{
				int v = index + i * 4;
				float a1 = i < _points.Count ? _color.a * _alpha * Fade(i) : 0f;
				float a2 = i + 1 < _points.Count ? _color.a * _alpha * Fade(i + 1) : 0f;
				colors[v] = new Color(_color.r, _color.g, _color.b, a1);
				colors[v + 1] = new Color(_color.r, _color.g, _color.b, a2);
				colors[v + 2] = colors[v + 1];
				colors[v + 3] = colors[v];

				for(int c = 0; c < 4; c++)
				{
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v + c], _trailVertices[i * 4 + c], 0f);
				}

				float uvLeft = _element.uvTopLeft.x + uvWidth * i / nrOfSegments;
				float uvRight = _element.uvTopLeft.x + uvWidth * (i + 1) / nrOfSegments;
				uvs[v].Set(uvLeft, _element.uvTopLeft.y);
				uvs[v + 1].Set(uvRight, _element.uvTopRight.y);
				uvs[v + 2].Set(uvRight, _element.uvBottomRight.y);
				uvs[v + 3].Set(uvLeft, _element.uvBottomLeft.y);
			}

			_renderLayer.HandleVertsChange();
		}
	}

	public TrailStates state
	{
		get { return _state; }
	}

	public int fadeOutPoints
	{
		get { return _fadeOutPoints; }
		set { _fadeOutPoints = value; Refresh(); }
	}

	public float trailWidth
	{
		get { return _trailWidth; }
		set { _trailWidth = value; Refresh(); }
	}

	public float expandSpeed
	{
		get { return _expandSpeed; }
		set { _expandSpeed = value; }
	}

	public float baseAlpha
	{
		get { return _baseAlpha; }
		set { _baseAlpha = value; }
	}
}
