/// <summary>
/// Two game over tip kinds: Remove_Ads or Double_Clams.
/// </summary>
public enum GameOverTips
{
	Remove_Ads,
	Double_Clams,
}
