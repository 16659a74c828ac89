/// <summary>
/// Counts the asteroids avoided since the challenge started, because both the start and current
/// values read the lifetime total.
/// </summary>
public class Asteroids2ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = Stats.instance.asteroidsAvoidedTotal;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        challenge.valueCurrent = Stats.instance.asteroidsAvoidedTotal;
    }
}
