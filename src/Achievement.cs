using UnityEngine;

public class Achievement
{
    public Achievements achievementId;
    public uint valueCurrent = 0;
    public uint valueNeeded = 0;
    public float percentageReported = 0.0f; // This is what has been reported to the system

    /**
     * Ensures the value is 0-100
    **/
    public float CalcPercentage()
    {
        // Example: 3 of 4 gives 75. A valueNeeded of 0 divides by zero before the clamp.
        var perc = ((float)this.valueCurrent / (float)this.valueNeeded) * 100.0f;
        perc = Mathf.Clamp(perc, 0.0f, 100.0f);
        return perc;
    }
}
