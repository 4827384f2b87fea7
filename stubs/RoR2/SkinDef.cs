// Stand-in for the game (RoR2)'s RoR2.SkinDef: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // A skin: the renderers' materials and which children show. Data only; nothing is drawn.
    public partial class SkinDef : ScriptableObject
    {
        public string nameToken;
        public Sprite icon;
        public UnlockableDef unlockableDef;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public GameObjectActivation[] gameObjectActivations = new GameObjectActivation[0];

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }
    }
}
