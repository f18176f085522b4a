// Stand-in for OL.I18n (the studio's framework OL): translations by key from Resources/I18n/Translations.csv (KEY,EN,IT,... one column a language).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace OL
{
    public class I18n
    {
        const string TranslationsPath = "I18n/Translations";
        const string DefaultLanguage = "EN";

        /// <summary>The language code texts are given in: "EN", "IT", "FR", "DE", "ES", "PT", "RU", "CH"</summary>
        public static string CurrentLanguage = DefaultLanguage;

        static I18n instance;

        public static I18n I
        {
            get
            {
                if (instance == null)
                {
                    instance = new I18n();
                    instance.LoadTranslations();
                }
                return instance;
            }
        }

        /// <summary>Setupped once the translations are read</summary>
        public Setuppable Setup = Setuppable.NewInstance();

        /// <summary>Language code -> key -> text</summary>
        readonly Dictionary<string, Dictionary<string, string>> translations = new Dictionary<string, Dictionary<string, string>>();

        void LoadTranslations()
        {
            Setup.Setupping(1);
            TextAsset file = Resources.Load<TextAsset>(TranslationsPath);
            if (file == null)
            {
                Debug.LogError("I18n: no Resources/" + TranslationsPath + ".csv, keys stay untranslated");
            }
            else
            {
                List<List<string>> rows = TT.ParseCSVWithHeader(file.text);
                List<string> languages = rows.Count > 0 ? rows[0] : new List<string>();
                for (int column = 1; column < languages.Count; column++)
                {
                    translations[languages[column].Trim()] = new Dictionary<string, string>();
                }
                for (int r = 1; r < rows.Count; r++)
                {
                    string key = rows[r][0].Trim();
                    for (int column = 1; column < languages.Count && column < rows[r].Count; column++)
                    {
                        if (key.Length > 0 && rows[r][column].Length > 0)
                        {
                            translations[languages[column].Trim()][key] = rows[r][column];
                        }
                    }
                }
            }
            Setup.SetupCompleted(false);
        }

        /// <summary>The text of the key in the current language (else in English, else the key itself), its placeholders
        /// ("%%", or "%" where the text has no "%%") filled in order with the parameters</summary>
        public static string T(string key, params string[] parameters)
        {
            string text = I.Lookup(CurrentLanguage, key) ?? I.Lookup(DefaultLanguage, key) ?? key;
            return parameters.Length == 0 ? text : FillPlaceholders(text, parameters);
        }

        /// <summary>The first item is the key, the others its parameters</summary>
        public static string T(string[] keyAndParameters)
        {
            string[] parameters = new string[keyAndParameters.Length - 1];
            System.Array.Copy(keyAndParameters, 1, parameters, 0, parameters.Length);
            return T(keyAndParameters[0], parameters);
        }

        string Lookup(string language, string key)
        {
            if (language != null && key != null && translations.TryGetValue(language, out Dictionary<string, string> texts) && texts.TryGetValue(key, out string text))
            {
                return text;
            }
            return null;
        }

        static string FillPlaceholders(string text, string[] parameters)
        {
            string placeholder = text.Contains("%%") ? "%%" : "%";
            StringBuilder filled = new StringBuilder();
            int from = 0;
            foreach (string parameter in parameters)
            {
                int at = text.IndexOf(placeholder, from, System.StringComparison.Ordinal);
                if (at < 0)
                {
                    break;
                }
                filled.Append(text, from, at - from).Append(parameter);
                from = at + placeholder.Length;
            }
            return filled.Append(text, from, text.Length - from).ToString();
        }
    }

    public static class I18nExtensions
    {
        /// <summary>The translation of this key, as I18n.T</summary>
        public static string T(this string key, params string[] parameters)
        {
            return I18n.T(key, parameters);
        }
    }
}
