// Stand-in for the game (RoR2)'s RoR2.CharacterModel: the members the mod calls, not the real library.
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    // Rendering of a body's model: stored data only, nothing is drawn.
    public partial class CharacterModel : MonoBehaviour
    {
        public CharacterBody body;
        public bool autoPopulateLightInfos;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public int invisibilityCount;

        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
        }
    }
}
