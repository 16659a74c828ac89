using UnityEngine;

// The water's surface: a strip of points over the water tiles, moved by springs. The calm surface lies at half
// the element's height; heights are in points above it, x is local to the strip (0 = its left end).
public class Waves : FSprite
{
	private const float TENSION = 0.025f;
	private const float DAMPENING = 0.02f;
	private const float SPREAD = 0.2f;
	private const int SPREAD_PASSES = 4;
	private const float PUSH_SPEED = 40f;

	private int _nrOfTiles;
	private int _nrOfSegments;
	private int _nrOfPoints;
	private float _wavesWidth;
	private float _segmentWidth;
	private float[] _heights;
	private float[] _speeds;
	private float[] _leftDeltas;
	private float[] _rightDeltas;
	private Vector2[] _waveVertices;
	private Color _waveColor = Color.white;

	public Waves(string elementName, float tileWidth, int nrOfTiles, int nrOfSegments)
	{
		_nrOfTiles = nrOfTiles;
		_nrOfSegments = nrOfSegments;
		_nrOfPoints = _nrOfSegments + 1;
		_wavesWidth = tileWidth * _nrOfTiles;
		_segmentWidth = _wavesWidth / _nrOfSegments;

		_heights = new float[_nrOfPoints];
		_speeds = new float[_nrOfPoints];
		_leftDeltas = new float[_nrOfPoints];
		_rightDeltas = new float[_nrOfPoints];

		Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _nrOfSegments);
		_isAlphaDirty = true;

		_anchorX = 0;
		_anchorY = 0;
		UpdateLocalVertices();
		_waveVertices = new Vector2[_nrOfSegments * 4];
	}

	public void Refresh()
	{
		_isMeshDirty = true;
	}

	public override void PopulateRenderLayer()
	{
		if(_isOnStage && _firstFacetIndex != -1)
		{
			_isMeshDirty = false;

			int index = _firstFacetIndex * 4;
			float left = -_anchorX * _wavesWidth;
			float bottom = -_anchorY * _element.sourceSize.y;
			float top = bottom + _element.sourceSize.y;

			for(int i = 0; i < _nrOfSegments; i++)
			{
				float x1 = left + i * _segmentWidth;
				float x2 = x1 + _segmentWidth;

				_waveVertices[i * 4].Set(x1, top + _heights[i]);
				_waveVertices[i * 4 + 1].Set(x2, top + _heights[i + 1]);
				_waveVertices[i * 4 + 2].Set(x2, bottom);
				_waveVertices[i * 4 + 3].Set(x1, bottom);
			}

			Color[] colors = _renderLayer.colors;
			Vector3[] vertices = _renderLayer.vertices;
			Vector2[] uvs = _renderLayer.uvs;

			// The element repeats once per tile
			int segmentsPerTile = Mathf.Max(1, _nrOfSegments / _nrOfTiles);
			float uvWidth = _element.uvTopRight.x - _element.uvTopLeft.x;
			float uvSegment = uvWidth / segmentsPerTile;

			for(int i = 0; i < _nrOfSegments * 4; i++)
			{
				colors[index + i] = _waveColor;
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[index + i], _waveVertices[i], 0f);
			}

			for(int i = 0; i < _nrOfSegments; i++)
			{
				int p = i % segmentsPerTile;
				float uvLeft = _element.uvTopLeft.x + p * uvSegment;
				float uvRight = uvLeft + uvSegment;
				int v = index + i * 4;

				uvs[v].Set(uvLeft, _element.uvTopLeft.y);
				uvs[v + 1].Set(uvRight, _element.uvTopRight.y);
				uvs[v + 2].Set(uvRight, _element.uvBottomRight.y);
				uvs[v + 3].Set(uvLeft, _element.uvBottomLeft.y);
			}

			_renderLayer.HandleVertsChange();
		}
	}

	// One step of the springs a frame: each point is pulled back to the calm line and tugs at its neighbours
	public void Update()
	{
		for(int i = 0; i < _nrOfPoints; i++)
		{
			_speeds[i] += -TENSION * _heights[i] - DAMPENING * _speeds[i];
			_heights[i] += _speeds[i];
		}

		for(int pass = 0; pass < SPREAD_PASSES; pass++)
		{
			for(int i = 0; i < _nrOfPoints; i++)
			{
				_leftDeltas[i] = 0;
				_rightDeltas[i] = 0;
				if(i > 0)
				{
					_leftDeltas[i] = SPREAD * (_heights[i] - _heights[i - 1]);
					_speeds[i - 1] += _leftDeltas[i];
				}
				if(i < _nrOfPoints - 1)
				{
					_rightDeltas[i] = SPREAD * (_heights[i] - _heights[i + 1]);
					_speeds[i + 1] += _rightDeltas[i];
				}
			}

			for(int i = 0; i < _nrOfPoints; i++)
			{
				if(i > 0) _heights[i - 1] += _leftDeltas[i];
				if(i < _nrOfPoints - 1) _heights[i + 1] += _rightDeltas[i];
			}
		}

		Refresh();
	}

	// A positive force lifts the surface at x, a negative one presses it down
	public void Push(float x, float force)
	{
		int i = (int)(x / _segmentWidth + 0.5f);
		if(i < 0 || i >= _nrOfPoints)
		{
			return;
		}

		_speeds[i] += force * PUSH_SPEED;
	}

	// The strip moved right by dx > 0 (the water tile wrapped): the waves keep their place in the field
	public void Shift(float dx)
	{
		int shift = (int)(dx / _segmentWidth + 0.5f);
		for(int i = 0; i < _nrOfPoints; i++)
		{
			int from = i + shift;
			bool inside = from >= 0 && from < _nrOfPoints;
			_heights[i] = inside ? _heights[from] : 0f;
			_speeds[i] = inside ? _speeds[from] : 0f;
		}

		Refresh();
	}

	public float GetWaveHeight(float x)
	{
		int i = (int)(x / _segmentWidth);
		if(i < 0 || i >= _nrOfPoints - 1)
		{
			return 0f;
		}

		float t = (x - i * _segmentWidth) / _segmentWidth;
		return Mathf.Lerp(_heights[i], _heights[i + 1], t);
	}

	// Degrees, as a node's rotation (clockwise): a surface rising to the right turns things left
	public float GetWaveAngle(float x)
	{
		int i = (int)(x / _segmentWidth);
		if(i < 0 || i >= _nrOfPoints - 1)
		{
			return 0f;
		}

		return -NMMath.RadiansToDegrees(Mathf.Atan2(_heights[i + 1] - _heights[i], _segmentWidth));
	}

	public float wavesWidth
	{
		get { return _wavesWidth; }
	}

	public Color waveColor
	{
		get { return _waveColor; }
		set { _waveColor = value; Refresh(); }
	}
}
