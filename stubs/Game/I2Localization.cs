// Stand-in for the game's I2 Localization: the sources of terms, their languages, and the manager that localizes the game.
using System;
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();
        public static string CurrentLanguage { get; set; }

        // Everything localized listens to this and sets its text again.
        public static event Action OnLocalizeEvent;

        public static void LocalizeAll(bool Force = false)
        {
            if (OnLocalizeEvent != null) OnLocalizeEvent();
        }

        // The term's text in the current language, from the first source whose dictionary has it; null when none does.
        public static string GetTranslation(string Term)
        {
            foreach (LanguageSourceData source in Sources)
            {
                TermData term;
                int lang = source.GetLanguageIndex(CurrentLanguage);
                if (lang >= 0 && source.mDictionary.TryGetValue(Term, out term) && lang < term.Languages.Length) return term.Languages[lang];
            }
            return null;
        }
    }

    public class LanguageSourceData
    {
        public List<TermData> mTerms = new List<TermData>();
        public List<string> mLanguages = new List<string>();
        public Dictionary<string, TermData> mDictionary = new Dictionary<string, TermData>(StringComparer.Ordinal);

        public int GetLanguageIndex(string language, bool AllowDiscrepancies = true, bool SkipDisabled = true)
        {
            return mLanguages.IndexOf(language);
        }

        public void AddLanguage(string LanguageName, string LanguageCode)
        {
            mLanguages.Add(LanguageName);
        }

        public void UpdateDictionary(bool force = false)
        {
            mDictionary.Clear();
            foreach (TermData term in mTerms) mDictionary[term.Term] = term;
        }
    }

    public class TermData
    {
        public string Term;
        // The term's text in each of its source's languages, by language index.
        public string[] Languages;
    }
}
