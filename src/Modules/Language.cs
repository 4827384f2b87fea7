using R2API;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// The mod's texts, added to the game's language tokens through R2API, which keeps them when
    /// the player changes language.
    /// </summary>
    public static class Language
    {
        // English, which every language falls back to where it has no text of its own.
        public static void Add(string token, string text)
        {
            LanguageAPI.Add(token, text);
        }

        // A text for one language, by the game's name for it ("es-419", "es-ES").
        public static void Add(string token, string text, string language)
        {
            LanguageAPI.Add(token, text, language);
        }
    }
}
