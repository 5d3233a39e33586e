using UnityEngine;

// Progress lines of the SDK and download code, sent to the normal log.
public static class OutLog
{
    public static void LogNormal(string message)
    {
        Debug.Log(message);
    }
}
