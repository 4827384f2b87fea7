// Stand-in for the game (RoR2)'s RoR2.ModelSkinController: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // The skins a model can wear. At its Start, a body's model puts on the body's skin (its
    // skinIndex, from the loadout); ApplySkin puts on a skin (SkinDef.Apply) and remembers it.
    public partial class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];

        public int currentSkinIndex { get; private set; } = -1;

        private void Start()
        {
            CharacterModel model = GetComponent<CharacterModel>();
            if (model && model.body) ApplySkin((int)model.body.skinIndex);
        }

        public void ApplySkin(int skinIndex)
        {
            if (skins == null || skinIndex < 0 || skinIndex >= skins.Length) return;
            currentSkinIndex = skinIndex;
            if (skins[skinIndex]) skins[skinIndex].Apply(gameObject);
        }
    }
}
