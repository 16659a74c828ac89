/// <summary>
/// Page ids; None is zero, so an unset page type reads as None.
/// </summary>
public enum PageTypes							///! SERIALIZE
{
	None,
	LoadingPage,
	TitlePage,
	SettingsPage,
	ShopPage,
	GamePage,
	GameOverPage,
	PageTest,
}
