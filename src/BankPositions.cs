/// <summary>
/// Two screen corners where the bank can sit, both on the right side.
/// </summary>
public enum BankPositions
{
	Upper_Right,
	Lower_Right,
}
