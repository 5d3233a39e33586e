// Stand-in for YMMJSONUtils' JSONEncoder (the game holds the library's JObject.cs enums): writes a dictionary as JSON text,
// through the game's own JSON codec.
using System.Collections;

namespace YMMJSONUtils
{
    public static class JSONEncoder
    {
        public static string Encode(IDictionary dictionary) { return JSON.JsonEncode(dictionary); }
    }
}
