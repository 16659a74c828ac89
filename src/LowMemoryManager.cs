/*
 * Logs a low-memory warning, then asks Unity to unload assets nothing references.
 */
using UnityEngine;

public class LowMemoryManager : MonoBehaviour
{
    public LowMemoryManager() {}

    public void ReceivedMemoryWarning(string message)
    {
        Debug.Log("Low Memory Manager RECEIVED LOW MEMORY WARNING!");
        Resources.UnloadUnusedAssets();
    }
}
