/// <summary>
/// Holds an int index and a float distance as public fields only.
/// </summary>
public class DailyChallengeBottleData {
    public int idx;
    public float distance;
}
