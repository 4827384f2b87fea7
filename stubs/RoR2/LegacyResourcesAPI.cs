// Stand-in for the game (RoR2)'s RoR2.LegacyResourcesAPI: the members the mod calls, not the real library.

namespace RoR2
{
    // Loads a game asset by its old Resources path; see GameAssets for what is served.
    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) => GameAssets.Load<T>(path);
    }
}
