// Stand-in for the game (RoR2)'s RoR2.SkinDef: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    // A skin: the renderers' materials and which children show. Apply puts it on a model: the
    // skin names parts of its rootObject, found again at the same place under the model worn.
    // Nothing is drawn.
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

        // Shows and hides the listed children, and gives the model's CharacterModel the skin's
        // renderer infos (renderer and material) as its base ones.
        internal void Apply(GameObject modelObject)
        {
            foreach (GameObjectActivation activation in gameObjectActivations)
            {
                Transform part = activation.gameObject ? Counterpart(activation.gameObject.transform, modelObject.transform) : null;
                if (part) part.gameObject.SetActive(activation.shouldActivate);
            }
            CharacterModel model = modelObject.GetComponent<CharacterModel>();
            if (!model) return;
            CharacterModel.RendererInfo[] infos = (CharacterModel.RendererInfo[])rendererInfos.Clone();
            for (int i = 0; i < infos.Length; i++)
            {
                Transform part = infos[i].renderer ? Counterpart(infos[i].renderer.transform, modelObject.transform) : null;
                infos[i].renderer = part ? part.GetComponent<Renderer>() : null;
            }
            model.baseRendererInfos = infos;
        }

        // The transform at the same place under model as part is under rootObject (by child
        // indices), or part itself when it isn't under rootObject.
        private Transform Counterpart(Transform part, Transform model)
        {
            if (!rootObject) return part;
            List<int> path = new List<int>();
            Transform at = part;
            while (at && at != rootObject.transform)
            {
                path.Insert(0, at.GetSiblingIndex());
                at = at.parent;
            }
            if (!at) return part;
            Transform found = model;
            foreach (int index in path)
            {
                if (index >= found.childCount) return null;
                found = found.GetChild(index);
            }
            return found;
        }
    }
}
