// Stand-in for the game (RoR2)'s RoR2.ModelSkinController: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // The skins a model can wear; applying one is inert (nothing is drawn), it is only remembered.
    public partial class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];

        public int currentSkinIndex { get; private set; } = -1;

        public void ApplySkin(int skinIndex)
        {
            if (skins != null && skinIndex >= 0 && skinIndex < skins.Length) currentSkinIndex = skinIndex;
        }
    }
}
