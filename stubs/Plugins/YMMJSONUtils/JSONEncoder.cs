// Stand-in for YMMJSONUtils' JSONEncoder (the game holds the library's JObject.cs enums): writes a dictionary as JSON text.
using System.Collections;
using PluginStandIns;

namespace YMMJSONUtils
{
    public static class JSONEncoder
    {
        public static string Encode(IDictionary dictionary) { return JsonText.Write(dictionary); }
    }
}
