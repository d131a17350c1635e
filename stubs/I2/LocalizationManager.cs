// Stand-in for I2 Localization: LocalizationManager over the game's table (Data/Localization.csv) and LocalizedString.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Reads a CSV table: header "Key,English [en],Czech [cs]" (a column per language, "Name [code]"),
    /// then a row per term; RFC 4180 quoting. The current language starts as the table's first.
    /// </summary>
    public static class LocalizationManager
    {
        public static string TablePath = Path.Combine(AppContext.BaseDirectory, "Data", "Localization.csv");

        private static readonly List<string> _names = new List<string>();
        private static readonly List<string> _codes = new List<string>();
        private static readonly Dictionary<string, List<string>> _terms = new Dictionary<string, List<string>>();
        private static bool _loaded;
        private static int _current;

        public static string CurrentLanguage
        {
            get
            {
                InitializeIfNeeded();
                return _current < _names.Count ? _names[_current] : string.Empty;
            }
            set
            {
                InitializeIfNeeded();
                int index = _names.IndexOf(value);
                if (index >= 0)
                {
                    _current = index;
                }
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                InitializeIfNeeded();
                return _current < _codes.Count ? _codes[_current] : string.Empty;
            }
        }

        public static void InitializeIfNeeded()
        {
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            _names.Clear();
            _codes.Clear();
            _terms.Clear();
            // Unlike I2, which starts in the last chosen language or the device's own, this stub
            // reads no saved or system language.
            _current = 0;
            if (!File.Exists(TablePath))
            {
                Debug.LogError("Localization table not found: " + TablePath);
                return;
            }
            var rows = ParseCsv(File.ReadAllText(TablePath));
            for (int i = 1; rows.Count > 0 && i < rows[0].Count; i++)
            {
                var match = Regex.Match(rows[0][i], @"^(.*?)\s*\[(.*)\]\s*$");
                _names.Add(match.Success ? match.Groups[1].Value : rows[0][i].Trim());
                _codes.Add(match.Success ? match.Groups[2].Value : string.Empty);
            }
            for (int i = 1; i < rows.Count; i++)
            {
                if (rows[i][0].Length > 0)
                {
                    _terms[rows[i][0]] = rows[i];
                }
            }
        }

        /// <summary>The name of the table's language with that code, or null.</summary>
        public static string GetLanguageFromCode(string code)
        {
            InitializeIfNeeded();
            int index = _codes.FindIndex(c => string.Equals(c, code, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? _names[index] : null;
        }

        public static bool HasLanguage(string language)
        {
            InitializeIfNeeded();
            return language != null && _names.Contains(language);
        }

        /// <summary>The term's text in the current language; empty when the table lacks it.</summary>
        public static string GetTranslation(string term)
        {
            InitializeIfNeeded();
            return term != null && _terms.TryGetValue(term, out var row) && _current + 1 < row.Count ? row[_current + 1] : string.Empty;
        }

        // A fresh run reads the table again and starts in its first language.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetOnLoad()
        {
            _loaded = false;
        }

        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    if (c != '"')
                    {
                        if (c != '\r')
                        {
                            field.Append(c);
                        }
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',' || c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    if (c == '\n')
                    {
                        if (row.Count > 1 || row[0].Length > 0)
                        {
                            rows.Add(row);
                        }
                        row = new List<string>();
                    }
                }
                else if (c != '\r')
                {
                    field.Append(c);
                }
            }
            return rows;
        }
    }

    /// <summary>A term that converts to its text in the current language.</summary>
    public struct LocalizedString
    {
        public string mTerm;

        public LocalizedString(string term)
        {
            mTerm = term;
        }

        public static implicit operator string(LocalizedString localized) => localized.ToString();

        public static implicit operator LocalizedString(string term) => new LocalizedString(term);

        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }
}
