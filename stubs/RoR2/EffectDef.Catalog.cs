// Stand-in for the game (RoR2)'s RoR2.EffectDef.index: an effect's place in EffectCatalog, not the real library.

namespace RoR2
{
    public partial class EffectDef
    {
        // Set when the catalogs are built.
        public int index { get; set; } = -1;
    }
}
