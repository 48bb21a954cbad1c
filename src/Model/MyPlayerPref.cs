/*
 * Stores user settings as string key/value pairs in memory. Typed setters turn numbers into
 * strings and typed getters parse them back, falling back to the caller's default when the key is
 * missing or does not parse. Load replaces the whole set from an array of entries and GetAllData
 * exports it in the same shape, so the two form a round trip.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Model
{
    /// <summary>
    /// Tracks user settings as key/value pairs
    /// </summary>
    ///
    public class MyPlayerPref
    {
        public class Data
        {
            [JsonProperty("key")]
            public string key;

            [JsonProperty("value")]
            // always string on server, converted internally in MyPlayerPref and not exposed
            public string value;
        }

        /// <summary>
        /// Keyed by Data.key; each stored Data object is shared with the arrays returned by
        /// GetAllData.
        /// </summary>
        private Dictionary<string, Data> variableData = new Dictionary<string, Data>();
        
        /// <summary>
        /// ToString here and TryParse in GetFloat both use the current culture, so a value written
        /// under one decimal separator may fall back to the default when read under another.
        /// </summary>
        public void SetFloat(string key, float value)
        {
            string valueString = value.ToString();
            SetString(key, valueString);
        }

        public void SetInt(string key, int value)
        {
            string valueString = value.ToString();
            SetString(key, valueString);
        }


        /// <summary>
        /// An existing entry is changed in place rather than replaced, so a Data object handed out
        /// earlier by GetAllData also shows the new value.
        /// </summary>
        private void SetString(string key, string value)
        {
            MyPlayerPref.Data playerPrefData = GetVariableData(key);
            if (playerPrefData == null)
            {
                playerPrefData = new Data();
                playerPrefData.key = key;
            }
            playerPrefData.value = value;
            variableData[key] = playerPrefData;
        }

        /// <summary>
        /// A stored value that is not a number, such as one written by SetInt as "abc", returns
        /// defaultValue rather than throwing.
        /// </summary>
        public float GetFloat(string dataName, float defaultValue)
        {
            Data data = GetVariableData(dataName);
            if (data == null)
            {
                return defaultValue;
            }
            float returnValue = 0f;
            if (float.TryParse(data.value, out returnValue))
            {
                return returnValue;
            }
            else
            {
                return defaultValue;
            }
        }

        public int GetInt(string dataName, int defaultValue)
        {
            Data data = GetVariableData(dataName);
            if (data == null)
            {
                return defaultValue;
            }
            int returnValue = 0;
            if (int.TryParse(data.value, out returnValue))
            {
                return returnValue;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns the raw stored text whatever typed setter wrote it, for example "5" after
        /// SetInt(key, 5).
        /// </summary>
        public string GetString(string dataName, string defaultValue)
        {
            Data data = GetVariableData(dataName);
            if (data == null)
            {
                return defaultValue;
            }
            return data.value;
        }

        private Data GetVariableData(string variableName)
        {
            if (variableData.ContainsKey(variableName))
            {
                return variableData[variableName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A null array leaves the current settings untouched; otherwise all existing entries are
        /// dropped first. Null items are skipped, and for a repeated key the last item wins.
        /// </summary>
        public void Load(MyPlayerPref.Data[] data)
        {
            if (data != null)
            {
                variableData.Clear();

                foreach (MyPlayerPref.Data listItem in data)
                {
                    if (listItem == null)
                    {
                        continue;
                    }
                    variableData[listItem.key] = listItem;
                }
            }
        }

        /// <summary>
        /// Array order follows dictionary enumeration, which the Dictionary type does not
        /// guarantee; the array holds the same Data objects, not copies.
        /// </summary>
        public Data[] GetAllData()
        {
            Data[] playerSettingsData = new Data[variableData.Count];

            int loopCount = 0;

            foreach (MyPlayerPref.Data data in variableData.Values)
            {
                playerSettingsData[loopCount] = data;
                loopCount++;
            }
            return playerSettingsData;
        }
    }
}
