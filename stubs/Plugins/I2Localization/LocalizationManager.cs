// Stand-in for I2 Localization's runtime (I2.Loc.LocalizationManager): languages and terms read from the language source
// the game ships in Resources (I2Languages.csv: a "Key" column, then one "Language name [code]" column per language).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public const string SourceName = "I2Languages";
        const string PrefKey = "I2 Language";

        static List<string> s_names, s_codes;
        static Dictionary<string, string[]> s_terms;
        static int s_current = -1;

        // Raised after the current language changes; the Localize components listen to it.
        public static event Action OnLocalizeEvent;

        static void Load()
        {
            if (s_terms != null) return;
            s_names = new List<string>(); s_codes = new List<string>();
            s_terms = new Dictionary<string, string[]>(StringComparer.Ordinal);
            TextAsset source = Resources.Load<TextAsset>(SourceName);
            if (source == null) { Debug.LogError("I2 Localization: no language source '" + SourceName + "' in Resources"); return; }
            List<List<string>> rows = ParseCsv(source.text);
            if (rows.Count == 0) return;
            for (int c = 1; c < rows[0].Count; c++)
            {
                string head = rows[0][c].Trim();
                int open = head.LastIndexOf('['), close = head.LastIndexOf(']');
                bool coded = open > 0 && close > open;
                s_names.Add(coded ? head.Substring(0, open).Trim() : head);
                s_codes.Add(coded ? head.Substring(open + 1, close - open - 1).Trim() : head);
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
                var texts = new string[s_names.Count];
                for (int c = 0; c < texts.Length; c++) texts[c] = c + 1 < row.Count ? row[c + 1] : "";
                s_terms[row[0]] = texts;
            }
        }

        // RFC 4180 rows: quoted fields may hold commas, line breaks and doubled quotes.
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                    continue;
                }
                if (ch == '"') { quoted = true; any = true; }
                else if (ch == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); any = false;
                }
                else { field.Append(ch); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }

        // The language at start: the one chosen before (saved in PlayerPrefs), else the system language, else the first.
        static int Current
        {
            get
            {
                Load();
                if (s_current >= 0 || s_names.Count == 0) return s_current;
                int saved = s_names.IndexOf(PlayerPrefs.GetString(PrefKey, ""));
                if (saved < 0)
                {
                    string system = Application.systemLanguage.ToString();
                    saved = s_names.FindIndex(n => system.StartsWith(n.Split(' ')[0], StringComparison.Ordinal));
                }
                s_current = Math.Max(saved, 0);
                return s_current;
            }
        }

        static void Select(int index)
        {
            if (index < 0 || index == Current) return;
            s_current = index;
            PlayerPrefs.SetString(PrefKey, s_names[index]);
            OnLocalizeEvent?.Invoke();
        }

        public static string CurrentLanguage
        {
            get { return Current >= 0 ? s_names[Current] : string.Empty; }
            set { Load(); Select(s_names.IndexOf(value)); }
        }

        public static string CurrentLanguageCode
        {
            get { return Current >= 0 ? s_codes[Current] : string.Empty; }
            set { Load(); Select(s_codes.IndexOf(value)); }
        }

        public static List<string> GetAllLanguages() { Load(); return new List<string>(s_names); }

        // The translation in the current (or the override) language; null when the term or its text is absent.
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            string translation;
            // The RTL and parameter arguments are ignored here, so the text comes back as stored;
            // I2 reshapes right-to-left languages when FixForRTL is set and fills in parameters
            // when applyParameters is set.
            TryGetTranslation(Term, out translation, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
            return translation;
        }

        public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Translation = null;
            Load();
            int language = overrideLanguage != null ? s_names.IndexOf(overrideLanguage) : Current;
            string[] texts;
            if (Term == null || language < 0 || !s_terms.TryGetValue(Term, out texts) || string.IsNullOrEmpty(texts[language])) return false;
            Translation = texts[language];
            return true;
        }
    }
}
