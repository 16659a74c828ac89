/// <summary>
/// Loading page kinds: Startup or Reload.
/// </summary>
public enum LoadingPageTypes
{
	Startup,
	Reload
}
