// Stand-in for the Flurry analytics plug-in (FlurryAndroid): there is no analytics service here; a session starts and nothing is sent.
public static class FlurryAndroid
{
	// The game passes its key and two switches (true, true); nothing depends on them here
	public static void onStartSession(string apiKey, bool option1, bool option2)
	{
	}
}
