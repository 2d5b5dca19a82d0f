using System.Collections.Generic;
using FullSerializer;

namespace solrezo.DataManager
{
    /// <summary>
    /// Localised strings from the Resources file "Data/Lang": language name, then key, then text.
    /// </summary>
    public class Lang
    {
        private static Lang instance;
        private Dictionary<string, Dictionary<string, string>> allStrings;
        private Dictionary<string, string> strings;

        public static Lang getInstance()
        {
            if (instance == null)
            {
                instance = new Lang();
                instance.allStrings = FileUtils.LoadJsonFile<Dictionary<string, Dictionary<string, string>>>(new fsSerializer(), "Data/Lang")
                    ?? new Dictionary<string, Dictionary<string, string>>();
                instance.setLanguage("English");
            }
            return instance;
        }

        /// <summary>
        /// An unknown language falls back to English.
        /// </summary>
        public void setLanguage(string language)
        {
            if (!allStrings.TryGetValue(language, out strings) && !allStrings.TryGetValue("English", out strings))
            {
                strings = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// A key with no text gives the key itself.
        /// </summary>
        public string getString(string key)
        {
            string text;
            return strings.TryGetValue(key, out text) ? text : key;
        }
    }
}
