// Stands in for I2 Localization's LocalizationManager and ScriptLocalization: terms from Resources/I2Languages.csv.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string currentLanguage = "English";
        static List<string> languages;
        static Dictionary<string, List<string>> terms;

        static LocalizationManager()
        {
            Engine.Resetting += () =>
            {
                currentLanguage = "English";
                languages = null;
                terms = null;
            };
        }

        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            // Stores any name as it is, with no check and no relocalizing, whereas I2 Localization
            // looks the language up among its sources and updates localized text when it changes.
            set { currentLanguage = value; }
        }

        // The text in the current language's column (English when the sheet lacks it); a missing term gives its key.
        public static string GetTermTranslation(string Term)
        {
            if (terms == null) Load();
            List<string> row;
            if (Term == null || !terms.TryGetValue(Term, out row)) return Term;
            int column = languages.IndexOf(currentLanguage);
            if (column < 0) column = languages.IndexOf("English");
            return column >= 0 && column < row.Count ? row[column] : Term;
        }

        // Header "Key,Language,..."; one row a term.
        static void Load()
        {
            languages = new List<string>();
            terms = new Dictionary<string, List<string>>();
            string path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (!File.Exists(path)) return;
            List<List<string>> rows = ParseCsv(File.ReadAllText(path));
            if (rows.Count == 0) return;
            languages = rows[0].GetRange(1, rows[0].Count - 1);
            for (int i = 1; i < rows.Count; i++)
                if (rows[i].Count > 1) terms[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1);
        }

        // Standard CSV: quoted fields may hold commas, doubled quotes and line breaks.
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term, bool FixForRTL = false, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            // Ignores the RTL arguments, so no right-to-left fixing is done here, unlike I2
            // Localization when FixForRTL is set for such a language.
            return LocalizationManager.GetTermTranslation(Term);
        }
    }
}
