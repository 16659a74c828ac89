///! GENERATE_INJECTION_CODE
public interface IChallengeStrategy
{
	/// <summary>
	/// Both methods take the Challenge as a parameter rather than reading it from a property.
	/// </summary>
	void StartChallenge(Challenge challenge);
	void UpdateChallenge(Challenge challenge);
}
