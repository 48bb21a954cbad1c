/*
 * Loads a JSON localisation file from Resources and turns its MainMenu section into two lookups.
 * One is a flat key-to-string table for GetLocalizedText and IsKeyLocalized; the other is a
 * key-to-UIText table for GetData. CreateAndInit builds a manager and loads English but does not
 * register it, so the caller passes it to SetInstance once before anything reads Instance.
 * SetLanguage rebuilds both tables from scratch, turning each backslash-n pair into a real line
 * break.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace LocalisationFramework
{
    public class LocalisationManager
    {
        public enum LocalisedState
        {
            MainMenu,
        }

        public enum LanguageType
        {
            English = 0,
            French = 1,
        }


        public Dictionary<string, string> localTextTable = new Dictionary<string, string>();


        /// text list for MainMenuScreen
        public Dictionary<string, object> localTextDictMainMenuScreen;
        public Dictionary<string, LocalisedObject.UIText> localTextTableMainMenuScreen;


        public string localisedLanagauge;
        public LocalisedState currentState;

        /// <summary>
        /// Set only through SetInstance, which asserts it was still null; Instance returns null
        /// until then.
        /// </summary>
        private static LocalisationManager instance = null;

        public const string LOCALISED_ENGLISH = "/en.json";
        public const string LOCALISED_FRENCH = "/fr.json";

        private LocalisedObject localisedObj;

        private TextAsset textAssets;

        public static LocalisationManager Instance
        {
            get
            {
                return instance;
            }
        }

        public static void SetInstance(LocalisationManager lm) 
        {
            QDebug.Assert(instance==null, "we are trying to instantiate localization manager twice.");
            instance = lm;
        }

        public static LocalisationManager CreateAndInit() 
        {
            var localisationManager = new LocalisationManager();

			// Records the device language name, but the content loaded next is always English.
			localisationManager.localisedLanagauge = Application.systemLanguage.ToString();
            localisationManager .SetLanguage("en");

            return localisationManager;
        }

        void SetLanguage(string langName)
        {
            LanguageType currentLangType = GetLangType(langName);
            string data = string.Empty;

            switch (currentLangType)
            {
                case LanguageType.English:
					{
						// Resources.Load returns null when no asset exists at the path, so
						// Localisation/en must be present under a Resources folder.
						TextAsset txt =  Resources.Load("Localisation/en") as TextAsset;
						string je_data = txt.text;
						data = je_data;
						QDebug.Log("DATA_EN >>>>> "+ data);
                    	break;
					}
                case LanguageType.French:
					{
						TextAsset txt =  Resources.Load("Localisation/fr") as TextAsset;
						string je_data = txt.text;
						data = je_data;
						QDebug.Log("DATA_FR >>>>> "+ data);
                    	break;

					}
                default:
					{
                    	data = string.Empty;
                    	break;
					}
            }

            /// further do the same with different screens you wanted to localize
            /// similar to localTextDictMainMenuScreen
            localisedObj = JsonConvert.DeserializeObject<LocalisedObject>(data);



            // MainMenu values arrive as untyped JSON objects. In the loop below, each is turned
            // back into JSON text with ToString and deserialised again as UIText.
            localTextDictMainMenuScreen = localisedObj.MainMenu;

            //convert object to UIText
            localTextTableMainMenuScreen = new Dictionary<string, LocalisedObject.UIText>();
            // Both tables are rebuilt on every call, so keys from a previously loaded language
            // never linger.
            localTextTable.Clear();
            if (localTextDictMainMenuScreen != null)
            {
                foreach (string key in localTextDictMainMenuScreen.Keys)
                {
                    var value = localTextDictMainMenuScreen[key];
                    LocalisedObject.UIText localisedUI =  JsonConvert.DeserializeObject<LocalisedObject.UIText>(value.ToString());
                    localTextTableMainMenuScreen.Add(key, localisedUI);

                    if (!localTextTable.ContainsKey(key))
                    {
						// The JSON holds line breaks as a backslash followed by n; they become
						// newline characters here, so "Play" + backslash-n + "Now" shows on two
						// lines.
						localTextTable.Add(key, localisedUI.TextName.Replace("\\n", "\n"));
                    }
                    else
                    {
                        QDebug.LogError("Localization error: we have more than one entry for key: " + key);
                    }
                }

            }
        }

        public bool IsKeyLocalized(string key) 
        {
            return localTextTable.ContainsKey(key);
        }

        public string GetLocalizedText(string key) 
        {
            // A missing key yields an empty string rather than an exception or the key itself.
            return localTextTable.ContainsKey(key) ? localTextTable[key] : string.Empty;
        }

        /// <summary>
        /// Returns null when the state has no table or the key is missing.
        /// </summary>
        public LocalisedObject.UIText GetData(LocalisedState sceneName, string localisedKey)
        {
            LocalisedObject.UIText localisedObj = null;
            Dictionary<string, LocalisedObject.UIText> localTextDict = null;


            switch (sceneName)
            {
                case LocalisedState.MainMenu:
                    localTextDict = localTextTableMainMenuScreen;
                    break;
            }

            if (localTextDict != null  && localTextDict.ContainsKey(localisedKey))
            {
                localisedObj = localTextDict[localisedKey];
            }

            if (localisedObj != null)
            {
                // Writes back onto the stored UIText, so the conversion persists for later
                // callers.
                localisedObj.TextName = localisedObj.TextName.Replace("\\n", "\n");
            }
            return localisedObj;
        }

        public LanguageType GetLangType(string langName)
        {
            // Any code other than "en" or "fr" falls back to English.
            switch (langName)
            {
                case "en":
                    {
                        return LanguageType.English;
                    }
                case "fr":
                    {
                        return LanguageType.French;
                    }
                default:
                    {
                        return LanguageType.English;
                    }
            }
        }

    }

}
