// Stand-in for the game (RoR2)'s RoR2.WwiseUtils.SoundbankLoader: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.WwiseUtils
{
    public partial class SoundbankLoader : global::UnityEngine.MonoBehaviour
    {
        public string[] soundbankStrings;
    }
}
