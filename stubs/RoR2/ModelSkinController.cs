// Stand-in for the game (RoR2)'s RoR2.ModelSkinController: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // The skins a model can wear. At its Start, a body's model puts on the body's skin (its
    // skinIndex, from the loadout), through SkinDef.Apply.
    public partial class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];

        private void Start()
        {
            CharacterModel model = GetComponent<CharacterModel>();
            if (model && model.body) ApplySkin((int)model.body.skinIndex);
        }

        private void ApplySkin(int skinIndex)
        {
            if (skins == null || skinIndex < 0 || skinIndex >= skins.Length) return;
            if (skins[skinIndex]) skins[skinIndex].Apply(gameObject);
        }
    }
}
