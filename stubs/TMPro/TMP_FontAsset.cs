// Stand-in for Unity's TMPro.TMP_FontAsset: the members the mod calls, not the real library.
using UnityEngine;

namespace TMPro
{
    public partial class TMP_FontAsset : ScriptableObject
    {
    }
}
