using UnityEngine;
using System.Collections;

// The general idea is that each new version that is released is added to the 'history' list
// that way we have a list of mappings for all our previous version numbers, and thus
// conversion of settings data from those versions is possible
// - with this it is no longer possible to make minor changes to a version number
//   since the version has already been stored in the history - in that case the 'current'
//   member of TrackedBundleVersion needs to be changed

public class TrackedBundleVersion
{
    public static readonly string bundleIdentifier = "com.zalmevel.smallfry";
    
    /// <summary>
    /// The integer rises by one per release in history order: 1.0 is 0, 1.1.0 is 2.
    /// </summary>
    public static readonly TrackedBundleVersionInfo Version_1_0 = new TrackedBundleVersionInfo("1.0",0);
    public static readonly TrackedBundleVersionInfo Version_1_0_1 = new TrackedBundleVersionInfo("1.0.1",1);
	public static readonly TrackedBundleVersionInfo Version_1_1_0 = new TrackedBundleVersionInfo("1.1.0",2);

    public ArrayList history = new ArrayList();
    
    public TrackedBundleVersionInfo current = new TrackedBundleVersionInfo("1.1.0",2);
    
    public TrackedBundleVersion()
    {
        history.Add(Version_1_0);
        history.Add(Version_1_0_1);
        // The last history entry is the 'current' instance, not Version_1_1_0, so editing
        // 'current' changes the newest mapping.
        history.Add(current);
    }   
}
