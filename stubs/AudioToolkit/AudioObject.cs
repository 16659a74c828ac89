// Stand-in for ClockStone's Audio Toolkit (AudioObject): one sound or track that AudioController plays; it is heard
// nowhere, it only knows its id, volume and pitch, whether it is paused or stopped, and until when it plays.
using UnityEngine;

public class AudioObject
{
	float _endTime;
	bool _stopped;

	internal string audioID { get; private set; }
	public float volume { get; set; }
	public float pitch { get; set; } = 1.0f;
	internal bool paused { get; set; }

	internal AudioObject(string audioID, float volume, float endTime)
	{
		this.audioID = audioID;
		this.volume = volume;
		_endTime = endTime;
	}

	internal bool isPlaying { get { return !_stopped && !paused && Time.realtimeSinceStartup < _endTime; } }

	public void Stop()
	{
		_stopped = true;
	}

	public void Stop(float fadeOut)
	{
		Stop();
	}
}
