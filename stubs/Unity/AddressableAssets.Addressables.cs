// Stand-in for Unity's UnityEngine.AddressableAssets.Addressables: the members the mod calls, not the real library.
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    // Loads one of the game's assets by its address; the game's stand-in assets (RoR2.GameAssets) serve it at once.
    public partial class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            return new AsyncOperationHandle<T>(RoR2.GameAssets.Load<T>(key != null ? key.ToString() : null));
        }
    }
}
