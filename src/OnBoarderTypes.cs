/// <summary>
/// Onboarding kinds: a swim demo, or swim, fly and float messages.
/// </summary>
public enum OnBoarderTypes
{
	Demo_Swim,
	Message_Swim,
	Message_Fly,
	Message_Float
}
