// Stand-in for Prime31's Google Play game services plug-in (GPGManager, GPGScore): the sign-in and score-loading
// events, raised on a later frame by a behaviour created on demand, whose Update delivers what PlayGameServices
// queued; and one loaded score.
using UnityEngine;
using System;
using System.Collections.Generic;

public class GPGManager : MonoBehaviour
{
	public static event Action<string> authenticationSucceededEvent;
	/// <summary>
	/// Never raised in this stub; the plug-in raises it when sign-in fails.
	/// </summary>
	public static event Action<string> authenticationFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string> loadScoresFailedEvent;

	static GPGManager _instance;
	List<Action> _events = new List<Action>();
	List<int> _frames = new List<int>();

	internal static void Queue(Action raise)
	{
		if (!_instance) _instance = new GameObject("GPGManager").AddComponent<GPGManager>();
		_instance._events.Add(raise);
		_instance._frames.Add(Engine.frameCount);
	}

	void Update()
	{
		while (_events.Count > 0 && _frames[0] < Engine.frameCount)
		{
			Action raise = _events[0];
			_events.RemoveAt(0);
			_frames.RemoveAt(0);
			raise();
		}
	}

	internal static void RaiseAuthenticationSucceeded(string playerId)
	{
		if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId);
	}

	internal static void RaiseLoadScoresSucceeded(List<GPGScore> scores)
	{
		if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(scores);
	}

	internal static void RaiseLoadScoresFailed(string error)
	{
		if (loadScoresFailedEvent != null) loadScoresFailedEvent(error);
	}
}

public class GPGScore
{
	public string playerId;
	public string displayName;
	public int rank;
	public long value;
}
