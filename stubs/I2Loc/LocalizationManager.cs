// Small working replacement for the I2 Localization package: terms read from Resources/I2Languages.csv
// (a Key column, then one column per language).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static readonly List<string> _languages = new List<string>();
        private static readonly Dictionary<string, string[]> _terms = new Dictionary<string, string[]>();
        private static string _currentLanguage;

        public static event Action OnLocalizeEvent;

        static LocalizationManager()
        {
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"));
            _languages.AddRange(SplitCsv(lines[0]).Skip(1));
            foreach (string line in lines.Skip(1).Where(l => l.Trim() != ""))
            {
                string[] cells = SplitCsv(line);
                _terms[cells[0]] = cells.Skip(1).ToArray();
            }
            string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            _currentLanguage = _languages.FirstOrDefault(l => CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .Any(c => c.EnglishName == l && c.TwoLetterISOLanguageName == culture)) ?? _languages[0];
        }

        public static string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                if (!_languages.Contains(value) || value == _currentLanguage) return;
                _currentLanguage = value;
                OnLocalizeEvent?.Invoke();
            }
        }

        /// <summary>The term in the current language, or null for an unknown term.</summary>
        public static string GetTranslation(string term)
        {
            if (term == null || !_terms.TryGetValue(term, out string[] values)) return null;
            int index = _languages.IndexOf(_currentLanguage);
            return index < values.Length ? values[index] : null;
        }

        private static string[] SplitCsv(string line)
        {
            var cells = new List<string>();
            var cell = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
                else cell.Append(c);
            }
            cells.Add(cell.ToString());
            return cells.ToArray();
        }
    }
}
