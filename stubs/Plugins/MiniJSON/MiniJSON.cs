// Stand-in for the MiniJSON plug-in (class MiniJSON): JSON text to and from Hashtable/ArrayList values, through the
// game's own JSON codec (numbers read as float).
public static class MiniJSON
{
    // The decoded value (Hashtable, ArrayList, string, float, bool), or null when the text is not JSON.
    public static object jsonDecode(string json) { return JSON.Parse(json); }

    public static string jsonEncode(object json) { return JSON.JsonEncode(json); }
}
