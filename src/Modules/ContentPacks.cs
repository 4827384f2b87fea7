/*
 * Supplies the game with the mod's content through the three phases of IContentPackProvider.
 * LoadStaticContentAsync copies each of Content's lists into the single ContentPack held in the
 * field. GenerateContentPackAsync copies that field into the output pack the game passes in.
 * FinalizeAsync only reports completion. Generation depends on the field having been filled in the
 * static phase.
 */
using System.Collections;
using RoR2.ContentManagement;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// The mod's content pack, filled from Content's lists. The plug-in hands one to the game:
    /// ContentManager.collectContentPackProviders += add => add(new ContentPacks());
    /// The game asks for it after every plug-in's Awake, so the lists are complete by then.
    /// </summary>
    public class ContentPacks : IContentPackProvider
    {
        internal ContentPack contentPack = new ContentPack();

        public string identifier => SasukeShippudenPlugin.MODUID;

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // The pack carries the plug-in's MODUID, the same value the identifier property
            // returns.
            contentPack.identifier = identifier;

            // ToArray takes each list as it stands at this moment, so anything added to Content
            // after this phase is not in the pack.
            contentPack.bodyPrefabs.Add(Content.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(Content.masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(Content.projectilePrefabs.ToArray());
            contentPack.survivorDefs.Add(Content.survivorDefs.ToArray());
            contentPack.unlockableDefs.Add(Content.unlockableDefs.ToArray());
            contentPack.skillDefs.Add(Content.skillDefs.ToArray());
            contentPack.skillFamilies.Add(Content.skillFamilies.ToArray());
            contentPack.entityStateTypes.Add(Content.entityStates.ToArray());
            contentPack.buffDefs.Add(Content.buffDefs.ToArray());
            contentPack.effectDefs.Add(Content.effectDefs.ToArray());
            contentPack.networkSoundEventDefs.Add(Content.networkSoundEventDefs.ToArray());
            contentPack.itemDefs.Add(Content.itemDefs.ToArray());

            // All the work is done before the first yield, so progress goes straight to complete
            // and the coroutine ends without waiting a frame.
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // The game's output pack is filled from the field, so it holds everything gathered in
            // LoadStaticContentAsync.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
