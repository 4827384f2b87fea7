// Stand-in for Unity's UnityEngine.AddressableAssets.AssetReferenceT<T>: the members the mod calls, not the real library.

namespace UnityEngine.AddressableAssets
{
    // A reference to an asset by its address; the mod only blanks one, so nothing is kept.
    public partial class AssetReferenceT<T>
    {
        public AssetReferenceT(string guid)
        {
        }
    }
}
