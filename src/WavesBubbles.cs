/*
 * A shared table of wave heights built once: 96 points form one loop of two summed sines, and 64
 * more continue it, so a window starting at any currentIdx can read past the loop's end. Update
 * advances currentIdx by 40 points a second, wrapping at 96.
 */
using UnityEngine;

// The wave inside the bubbles: a looping table of heights, scrolled by currentIdx
public class WavesBubbles
{
	private const int LOOP_POINTS = 96;
	private const int EXTRA_POINTS = 64;
	private const float POINTS_PER_SECOND = 40f;
	private const float AMPLITUDE = 0.08f;

	private static WavesBubbles _instance;

	public float[] points;
	public int currentIdx;

	private float _progress;

	public WavesBubbles()
	{
		points = new float[LOOP_POINTS + EXTRA_POINTS];
		for(int i = 0; i < points.Length; i++)
		{
			float angle = i * Mathf.PI * 2f / LOOP_POINTS;
			points[i] = AMPLITUDE * (Mathf.Sin(angle * 2f) + 0.5f * Mathf.Sin(angle * 5f));
		}
	}

	public void Update(float time)
	{
		_progress = (_progress + time * POINTS_PER_SECOND) % LOOP_POINTS;
		currentIdx = (int)_progress;
	}

	public static WavesBubbles instance
	{
		get
		{
			if (_instance==null)
			{
				_instance = new WavesBubbles();
			}
			return _instance;
		}
	}
}
