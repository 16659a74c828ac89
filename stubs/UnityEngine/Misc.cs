// Stand-in for Unity's engine: the plain members that the game calls on the device, the log and the assets.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "SmallFry Player"; } }
		public static int maxTextureSize { get { return 4096; } }
	}

	public static class Resources
	{
		public static void UnloadUnusedAssets()
		{
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class AudioSource : Behaviour
	{
	}

	public class AudioListener : Behaviour
	{
	}
}
