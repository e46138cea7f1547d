// Stand-in for I2 Localization (I2.Loc): the languages and terms come from the game's data file
// Resources/I2Languages.csv (header "Key,Language[code],..."); the chosen language is kept in PlayerPrefs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource
    {
        internal readonly List<string> languages = new List<string>();
        internal readonly List<string> codes = new List<string>();
        private readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

        internal LanguageSource(string csv)
        {
            string[] lines = csv.Replace("\r", "").Split('\n').Where(l => l.Length > 0).ToArray();
            foreach (string column in lines[0].Split(',').Skip(1))
            {
                languages.Add(column.Substring(0, column.IndexOf('[')));
                codes.Add(column.Substring(column.IndexOf('[') + 1).TrimEnd(']'));
            }
            foreach (string line in lines.Skip(1))
            {
                string[] cells = line.Split(',');
                terms[cells[0]] = cells.Skip(1).ToArray();
            }
        }

        public string GetTermTranslation(string term)
        {
            return terms[term][languages.IndexOf(LocalizationManager.CurrentLanguage)];
        }
    }

    public static class LocalizationManager
    {
        private static LanguageSource source;

        public static List<LanguageSource> Sources
        {
            get
            {
                if (source == null)
                {
                    source = new LanguageSource(Resources.Load<TextAsset>("I2Languages").text);
                }
                return new List<LanguageSource> { source };
            }
        }

        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString("I2 Language", Sources[0].languages[0]); }
            set { PlayerPrefs.SetString("I2 Language", value); }
        }

        public static string CurrentLanguageCode
        {
            get { return Sources[0].codes[Sources[0].languages.IndexOf(CurrentLanguage)]; }
        }

        public static List<string> GetAllLanguages()
        {
            return new List<string>(Sources[0].languages);
        }

        public static string GetTranslation(string term)
        {
            return Sources[0].GetTermTranslation(term);
        }
    }
}
