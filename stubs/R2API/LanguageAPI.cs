// Stand-in for R2API's LanguageAPI: mods' texts added to the game's language tables, not the real library.
using RoR2;

namespace R2API
{
    public static class LanguageAPI
    {
        // English, which every language falls back to.
        public static void Add(string key, string value)
        {
            Language.english.SetStringByToken(key, value);
        }

        public static void Add(string key, string value, string language)
        {
            Language.GetOrCreateLanguage(language).SetStringByToken(key, value);
        }
    }
}
