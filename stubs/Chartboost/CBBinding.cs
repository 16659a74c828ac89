// Stand-in for the Chartboost ads SDK (Chartboost.CBBinding): there is no ads network here. It keeps which
// interstitial locations are cached (caching works before init too); showing an interstitial writes a line to the console.
using UnityEngine;
using System.Collections.Generic;

namespace Chartboost
{
	public static class CBBinding
	{
		static List<string> _cached = new List<string>();

		public static void init()
		{
		}

		public static void cacheInterstitial(string location)
		{
			if (!_cached.Contains(location)) _cached.Add(location);
		}

		public static bool hasCachedInterstitial(string location)
		{
			return _cached.Contains(location);
		}

		public static void showInterstitial(string location)
		{
			_cached.Remove(location);
			Debug.Log("Chartboost: interstitial shown (" + location + ")");
		}

		/// <summary>
		/// Empty here; Chartboost would prefetch More Apps.
		/// </summary>
		public static void cacheMoreApps()
		{
		}
	}
}
