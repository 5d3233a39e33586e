// Stand-in for the MiniJSON plug-in (class MiniJSON): JSON text to and from Hashtable/ArrayList values, numbers read as double.
using System;
using System.Collections;
using System.Globalization;
using PluginStandIns;

public static class MiniJSON
{
    // The decoded value (Hashtable, ArrayList, string, double, bool), or null when the text is not JSON.
    public static object jsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try { return JsonText.Parse(json, text => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture)); }
        catch (FormatException) { return null; }
        catch (OverflowException) { return null; }
    }

    public static string jsonEncode(object json) { return JsonText.Write(json); }
}
