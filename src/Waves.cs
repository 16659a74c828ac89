using UnityEngine;

// The water's surface, moved by springs: heights are in points above the calm line, x is local to the strip
public class Waves : FSprite
{
	private const float TENSION = 0.025f;
	private const float DAMPENING = 0.02f;
	private const float SPREAD = 0.2f;
	private const int SPREAD_PASSES = 4;
	private const float PUSH_SPEED = 40f;

	private int _nrOfPoints;
	private float _wavesWidth;
	private float _segmentWidth;
	private float[] _heights;
	private float[] _speeds;
	private float[] _leftDeltas;
	private float[] _rightDeltas;

	public Color waveColor;

	public Waves(string elementName, float tileWidth, int nrOfTiles, int nrOfSegments)
	{
		_nrOfPoints = nrOfSegments + 1;
		_wavesWidth = tileWidth * nrOfTiles;
		_segmentWidth = _wavesWidth / nrOfSegments;

		_heights = new float[_nrOfPoints];
		_speeds = new float[_nrOfPoints];
		_leftDeltas = new float[_nrOfPoints];
		_rightDeltas = new float[_nrOfPoints];

		Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), nrOfSegments);

		_anchorX = 0;
		_anchorY = 0;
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
}
