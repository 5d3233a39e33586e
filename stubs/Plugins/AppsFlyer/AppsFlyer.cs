// Stand-in for the AppsFlyer SDK (class AppsFlyer): records the key, app id and events the game sends; nothing leaves the machine.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string AppsFlyerKey { get; private set; }
    public static string AppID { get; private set; }
    public static bool Initialized { get; private set; }
    static readonly List<KeyValuePair<string, Dictionary<string, string>>> s_events = new List<KeyValuePair<string, Dictionary<string, string>>>();
    // The latest events, oldest first (at most 500), each with a copy of its values.
    public static IReadOnlyList<KeyValuePair<string, Dictionary<string, string>>> Events { get { return s_events; } }

    public static void setAppsFlyerKey(string key) { AppsFlyerKey = key; }
    public static void setAppID(string appleAppId) { AppID = appleAppId; }
    public static void init(string devKey, string callbackObject) { AppsFlyerKey = devKey; Initialized = true; }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        if (s_events.Count >= 500) s_events.RemoveAt(0);
        s_events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName,
            eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues)));
    }
}
