using System.Collections;
using System.Collections.Generic;

namespace GarvaRel
{
    /// <summary>
    /// use obj.toJson to convert you hashtable or dictionary to json string
    /// for Hashtable or Dictionary, you can use hashtableObj["key"] to access data or insert new object
    /// </summary>
    public static class MiniJsonExtensions
    {
        public static string toJson(this Hashtable obj)
        {
            return MiniJSON.jsonEncode(obj);
        }
        public static string toJson(this Dictionary<string, string> obj)
        {
            return MiniJSON.jsonEncode(obj);
        }

        /// <summary>
        /// Returns null when the top level of the JSON is not an array, because the cast uses as
        /// and does not throw.
        /// </summary>
        public static ArrayList arrayListFromJson(this string json)
        {
            return MiniJSON.jsonDecode(json) as ArrayList;
        }
        /// <summary>
        /// Likewise returns null when the top level is not a JSON object.
        /// </summary>
        public static Hashtable hashtableFromJson(this string json)
        {
            return MiniJSON.jsonDecode(json) as Hashtable;
        }
    }
}
