// Stand-in for the SmartLocalization add-on: the texts of the current language, read from
// Resources/Localization/<code>.json (a flat JSON object of key and text); English until changed.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;
        Dictionary<string, string> texts;

        public static LanguageManager Instance => instance ??= new LanguageManager();

        LanguageManager()
        {
            ChangeLanguage("en");
        }

        public void ChangeLanguage(string languageCode)
        {
            texts = JsonSerializer.Deserialize<Dictionary<string, string>>(Resources.Load<TextAsset>("Localization/" + languageCode).text);
        }

        /// <summary>The key's text in the current language, or null when it has none.</summary>
        public string GetTextValue(string key) => texts.TryGetValue(key, out string value) ? value : null;
    }
}
