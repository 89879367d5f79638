using System.Collections.Generic;

namespace PixelStarships
{
    public class LocalizationManager
    {
        public Dictionary<string, string> localizedTexts = new Dictionary<string, string>();

        /// <summary>
        /// A key with no translation is shown as it is.
        /// </summary>
        public string GetLocalizedText(string key)
        {
            return localizedTexts.TryGetValue(key, out string text) ? text : key;
        }
    }
}
