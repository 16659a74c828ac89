/// <summary>
/// Read-only holder for a version string given at construction.
/// </summary>
public class TrackedBundleVersionInfo
{
	private string _version;

	public TrackedBundleVersionInfo(string version, int index)
	{
		_version = version;
	}

	public string version
	{
		get { return _version; }
	}
}
