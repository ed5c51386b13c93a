// Stand-in for I2 Localization (I2.Loc): the system's language, and terms read from Languages.csv
// beside the program (columns Key,English,French).
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static bool French => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr";
        public static string CurrentLanguage => French ? "French" : "English";
        public static string CurrentLanguageCode => French ? "fr" : "en";

        /// <summary>The term in the current language, or null for an unknown term.</summary>
        public static string GetTranslation(string term)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Languages.csv");
            if (!File.Exists(file)) return null;
            var row = File.ReadAllLines(file).Skip(1).Select(l => l.Split(',')).FirstOrDefault(c => c[0] == term);
            return row?.ElementAtOrDefault(French ? 2 : 1);
        }
    }
}
