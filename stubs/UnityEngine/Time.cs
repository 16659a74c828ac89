// Stand-in for Unity's engine: one simulated clock behind every time the game reads.
namespace UnityEngine
{
	public static class Time
	{
		public static float smoothDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }

		internal static void Advance(float time)
		{
			smoothDeltaTime = time;
			realtimeSinceStartup += time;
			timeSinceLevelLoad += time;
		}

		internal static void Reset()
		{
			smoothDeltaTime = 0;
			realtimeSinceStartup = 0;
			timeSinceLevelLoad = 0;
		}
	}
}
