// Stand-in for the game (RoR2)'s RoR2.TemporaryOverlayInstance: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // A material drawn over a model for a while: nothing is drawn, so it only holds its settings.
    public partial class TemporaryOverlayInstance
    {
        internal GameObject gameObject;
        public bool animateShaderAlpha;
        public Material originalMaterial;
        private CharacterModel characterModel;

        public void AddToCharacterModel(CharacterModel characterModel)
        {
            this.characterModel = characterModel;
        }

        public void Destroy()
        {
            characterModel = null;
        }
    }
}
