// Stand-in for the SimpleJSON plug-in's JSON codec (class JSON, which the game calls without a namespace): JSON text to and
// from Hashtable (objects), ArrayList (arrays), string, bool, null, with numbers read back as float.
using System;
using System.Collections;
using System.Globalization;
using PluginStandIns;

public static class JSON
{
    // The top-level object, or null when the text is empty, not JSON, or not an object.
    public static Hashtable JsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try { return JsonText.Parse(json, ReadNumber) as Hashtable; }
        catch (FormatException) { return null; }
        catch (OverflowException) { return null; }
    }

    static object ReadNumber(string text) { return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); }

    public static string JsonEncode(object json) { return JsonText.Write(json); }
}
