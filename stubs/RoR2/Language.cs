// Stand-in for the game (RoR2)'s RoR2.Language: the members the mod calls, not the real library.
using System.Collections.Generic;

namespace RoR2
{
    /// <summary>
    /// The game's texts by token, one table per language named as the game names them ("en",
    /// "es-419"). A token missing in the current language falls back to English, then to the
    /// game's own English text (gameStrings), then to the token itself. The host switches language
    /// with SetCurrentLanguage.
    /// </summary>
    public partial class Language
    {
        private static readonly Dictionary<string, Language> languagesByName = new Dictionary<string, Language>();

        // The game's own texts that the mod names by token.
        private static readonly Dictionary<string, string> gameStrings = new Dictionary<string, string>
        {
            ["DEFAULT_SKIN"] = "Default",
            ["KEYWORD_AGILE"] = "<style=cKeywordName>Agile</style><style=cSub>The skill can be used while sprinting.</style>",
        };

        private readonly string name;
        private readonly Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        private Language(string name)
        {
            this.name = name;
        }

        internal static Language english { get; } = GetOrCreateLanguage("en");
        private static Language currentLanguage = english;
        public static string currentLanguageName => currentLanguage.name;

        public static Language FindLanguageByName(string languageName)
        {
            return languageName != null && languagesByName.TryGetValue(languageName, out Language language) ? language : null;
        }

        internal static Language GetOrCreateLanguage(string languageName)
        {
            Language language = FindLanguageByName(languageName);
            if (language == null)
            {
                language = new Language(languageName);
                languagesByName[languageName] = language;
            }
            return language;
        }

        public static void SetCurrentLanguage(string languageName)
        {
            currentLanguage = GetOrCreateLanguage(languageName);
        }

        internal void SetStringByToken(string token, string localizedString)
        {
            stringsByToken[token] = localizedString;
        }

        private string GetLocalizedStringByToken(string token)
        {
            if (token == null) return "";
            if (stringsByToken.TryGetValue(token, out string text)) return text;
            if (this != english && english.stringsByToken.TryGetValue(token, out text)) return text;
            if (gameStrings.TryGetValue(token, out text)) return text;
            return token;
        }

        public static string GetString(string token) => currentLanguage.GetLocalizedStringByToken(token);
    }
}
