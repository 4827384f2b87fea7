using RoR2;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// A sound that the server plays on every peer. It is the game's network sound event def
    /// under the mod's name: Content registers it, and the catalog fills in its index.
    /// </summary>
    public class NetworkSounds : NetworkSoundEventDef
    {
    }
}
