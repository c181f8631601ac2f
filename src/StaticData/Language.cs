/*
 * Holds the loaded language data and returns the localized string for a key from
 * DataStorage.Localization.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StaticData
{
    /// <summary>
    /// Localization data model
    /// </summary>
    public class Localization
    {
        public string Lang;
        public Dictionary<string, string> Data;
    }

    /// <summary>
    /// Локализованные строки
    /// </summary>
    static class Language
    {
        public static string Get(string key)
        {
            // Gives an empty string before any localization is loaded or for an empty key.
            if (DataStorage.Localization == null || string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            // A key with no translation is returned as it is.
            return DataStorage.Localization.Data.ContainsKey(key) ? DataStorage.Localization.Data[key] : key;
        }
    }
}
