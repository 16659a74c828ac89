/*
 * Challenge record whose progress is the growth of a counter from valueStart toward valueStart +
 * valueNeeded. Title and description are localized through text keys built from challengeId.
 * Strategy classes write valueStart and valueCurrent; this class only reads them to format the
 * progress text and compute a completion fraction.
 */
using System;
using System.Linq;
using UnityEngine;

public class Challenge
{
    public string challengeId;
    public string progress;
    public int difficulty;
    public uint valueStart;
    public uint valueCurrent;
    public uint valueRecord;
    public uint valueNeeded;
    public int completeCount;
    public uint startedAtPlayCount;
    public bool inProgress;
    public bool active;
    public bool repeat;
    public string badgeElement;
    public bool completed;
    public bool messageDone;
    public bool processed;

    public string GetTitle()
    {
        return TextManager.GetInstance().GetText("CHALLENGE_TITLE_" + challengeId.ToUpper());
    }

    public string GetDescription(bool includeProgress = true)
    {
        uint valueCurrent = this.valueCurrent;
        // Remaining amount = needed minus gained since start; e.g. needed 100, start 50 and
        // current 80 give 70 left. The subtraction is done in uint and then cast to int.
        int valueLeft = (int)(valueNeeded - (valueCurrent - valueStart));
        uint valueRecordDisplay = valueRecord;

        // Because of inconsistencies we do not want to display invalid stats
        valueCurrent = Math.Min(valueCurrent, valueNeeded);
        valueLeft    = Math.Max(valueLeft, 0);
        valueRecordDisplay = Math.Min(valueRecordDisplay, valueNeeded);

        // Main description
        string desc = TextManager.GetInstance().GetText("CHALLENGE_DESCRIPTION_" + challengeId.ToUpper());
        // The progress key is optional; when it is null or empty, only the main description is
        // returned.
        if (includeProgress && progress != null && !progress.Equals(string.Empty))
        {
            // Current progress
            string progressText = TextManager.GetInstance().GetText(progress);
            // The progress text's format takes {0} as the remaining amount and {1} as the clamped
            // record, both with thousands separators.
            return String.Format(desc, valueNeeded.ToString("#,##0")) + " " + String.Format(progressText, valueLeft.ToString("#,##0"), valueRecordDisplay.ToString("#,##0"));
        }
        return String.Format(desc, valueNeeded.ToString("#,##0"));
    }

    public float GetCompletionFraction()
    {
        if (completed)
        {
            return 1f;
        }
        // Gain since start divided by the amount needed; e.g. start 50, current 80 and needed 100
        // give 0.3. Before completed is set, nothing caps the result at 1.
        return (float)(valueCurrent - valueStart) / (float)valueNeeded;
    }
}
