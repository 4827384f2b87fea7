// Stand-in for the game (RoR2)'s RoR2.ContentManagement.IContentPackProvider and its step arguments, not the real library.
using System.Collections;

namespace RoR2.ContentManagement
{
    // A mod's content: the game runs the three steps in order and reads the pack from the second.
    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class LoadStaticContentAsyncArgs
    {
        private float progress;
        public void ReportProgress(float value) => progress = value;
    }

    public class GetContentPackAsyncArgs
    {
        // The pack the provider fills.
        public ContentPack output = new ContentPack();
        private float progress;
        public void ReportProgress(float value) => progress = value;
    }

    public class FinalizeAsyncArgs
    {
        private float progress;
        public void ReportProgress(float value) => progress = value;
    }
}
