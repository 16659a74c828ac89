/// <summary>
/// Tracks the current avoided-asteroid streak against a start of zero, so only an unbroken run
/// counts.
/// </summary>
public class Asteroids1ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = 0u;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        challenge.valueCurrent = Stats.instance.asteroidsAvoidedStreak;
    }
}
