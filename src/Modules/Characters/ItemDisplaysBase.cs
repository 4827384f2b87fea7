using RoR2;

namespace SasukeShippudenMod.Modules.Characters
{
    /// <summary>
    /// Where a character shows the items it carries. A character without any returns null for
    /// its itemDisplays, and nothing is applied.
    /// </summary>
    public abstract class ItemDisplaysBase
    {
        public abstract void Apply(CharacterModel characterModel);
    }
}
