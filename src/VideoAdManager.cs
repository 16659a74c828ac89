/*
 * Wraps the Vungle plugin: the constructor subscribes to its ad-finished event and re-raises it as
 * SignalAdEnded with the completed flag. Init starts Vungle with the Android app id and marks it
 * enabled, and IsVideoAvailable stays false until Init has run.
 */
using UnityEngine;

// Video ads (Vungle)
public class VideoAdManager
{
	public delegate void AdEndedEventHandler(bool completed);
	public event AdEndedEventHandler SignalAdEnded;

	private static VideoAdManager _instance;
	private bool _vungleEnabled;

	public static VideoAdManager instance
	{
		get
		{
			if (_instance == null) _instance = new VideoAdManager();
			return _instance;
		}
	}

	public VideoAdManager()
	{
		VungleManager.onAdFinishedEvent += HandleAdFinished;
	}

	public void Init(string iosAppId, string androidAppId)
	{
		Vungle.init(androidAppId);
		_vungleEnabled = true;
	}

	public bool vungleEnabled { get { return _vungleEnabled; } }

	public bool IsVideoAvailable()
	{
		return _vungleEnabled && Vungle.isAdvertAvailable();
	}

	public void DisplayVideoAd(bool incentivized)
	{
		Vungle.playAd(incentivized);
	}

	private void HandleAdFinished(bool completed)
	{
		if (SignalAdEnded != null) SignalAdEnded(completed);
	}
}
