namespace PolyXXJSON
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    /// <summary>
    /// Extension methods for converting IDictionary to JSON strings, ArrayLists from JSON strings, and Dictionaries from JSON strings
    /// </summary>
    public static class MiniJsonExtensions
    {
        /// <summary>
        /// Converts the Hashtable to a JSON string
        /// </summary>
        /// <returns>A JSON encoded string, or null if object 'json' is not serializable</returns>
        public static string toJson(this Hashtable obj)
        {
            return MiniJSON.jsonEncode(obj);
        }
        public static string toJson(this Dictionary<string, string> obj)
        {
            return MiniJSON.jsonEncode(obj);
        }

        /// <summary>
        /// Convert a JSON string to an ArrayList object
        /// </summary>
        /// <returns>An ArrayList object, or null if the JSON string is invalid</returns>
        public static ArrayList arrayListFromJson(this string json)
        {
            // Returns null both when decoding fails and when the top-level JSON value is not an
            // array, because the 'as' cast yields null on a type mismatch.
            return MiniJSON.jsonDecode(json) as ArrayList;
        }

        /// <summary>
        /// Convert a JSON string to an object
        /// </summary>
        /// <returns>An object, or null if the JSON string is invalid</returns>
        public static Hashtable hashtableFromJson(this string json)
        {
            // Likewise, a top-level JSON array or scalar gives null here, not an exception.
            return MiniJSON.jsonDecode(json) as Hashtable;
        }
    }

}
