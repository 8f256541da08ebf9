// Stands in for the Unity engine: player preferences, kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Any thread may read or write under this lock, where Unity throws when these are
            // called off its main thread.
            lock (values)
                return values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            lock (values)
                values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (values)
                return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            lock (values)
                values[key] = value;
        }
    }
}
