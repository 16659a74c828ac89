/// <summary>
/// Bank display modes: full, one currency only, or one currency plus doubler.
/// </summary>
public enum BankMode
{
	Full,
	Clams_Only,
	Pearls_Only,
	Clams_Plus_Doubler,
	Pearls_Plus_Doubler,
}
