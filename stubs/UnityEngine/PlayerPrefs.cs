// Stand-in for Unity's PlayerPrefs: int and string values kept in one JSON file (PlayerPrefs.json) under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> s_values;
        static string s_file;

        /// <summary>
        /// Values are kept in a JSON file under Application.persistentDataPath and are read again
        /// whenever that path changes, which drops any changes not yet saved. Unity keeps them in a
        /// platform store such as the registry or a plist instead.
        /// </summary>
        static Dictionary<string, JToken> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(file)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                }
                return s_values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = new JValue(value); }
        public static void SetString(string key, string value) { Values[key] = new JValue(value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            var values = Values;
            File.WriteAllText(s_file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
