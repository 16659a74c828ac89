public class TrackedBundleVersionInfo
{
	private string _version;
	private int _index;		// place in TrackedBundleVersion's history

	public TrackedBundleVersionInfo(string version, int index)
	{
		_version = version;
		_index = index;
	}

	public string version
	{
		get { return _version; }
	}
}
