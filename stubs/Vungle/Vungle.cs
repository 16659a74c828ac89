// Stand-in for the Vungle video ads SDK (Vungle, VungleManager): there is no ads network here. A video ad is always
// available; playing one writes a line to the console, and VungleManager reports on a later frame that it was watched.
using UnityEngine;
using System;

public static class Vungle
{
	public static void init(string appId)
	{
	}

	public static bool isAdvertAvailable()
	{
		return true;
	}

	public static void playAd(bool incentivized)
	{
		Debug.Log("Vungle: video ad shown");
		VungleManager.AdWatched();
	}
}

public class VungleManager : MonoBehaviour
{
	public static event Action<bool> onAdFinishedEvent;

	static VungleManager _instance;
	int _finishFrame = -1;

	internal static void AdWatched()
	{
		if (!_instance) _instance = new GameObject("VungleManager").AddComponent<VungleManager>();
		_instance._finishFrame = Engine.frameCount;
	}

	void Update()
	{
		if (_finishFrame < 0 || _finishFrame >= Engine.frameCount) return;
		_finishFrame = -1;
		if (onAdFinishedEvent != null) onAdFinishedEvent(true);
	}
}
