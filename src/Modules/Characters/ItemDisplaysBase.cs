namespace SasukeShippudenMod.Modules.Characters
{
    /// <summary>
    /// Where a character shows the items it carries. The survivor shows none: its itemDisplays
    /// is null.
    /// </summary>
    public abstract class ItemDisplaysBase
    {
    }
}
