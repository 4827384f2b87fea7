// Stand-in for the KizunaMod framework's Valley scene playing a fighter's actor, not the real framework.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KizunaMod
{
    public static partial class KizunaValley
    {
        /// <summary>
        /// Plays the scene for the fighter registered under the id: its actor is made from the
        /// registered factory and runs its steps in order. Returns the actor, or null for an unknown id.
        /// </summary>
        public static KizunaValleyActor Play(string id)
        {
            if (!actors.TryGetValue(id, out (bool flag, Func<KizunaValleyActor> factory) entry))
            {
                return null;
            }
            KizunaValleyActor actor = entry.factory();
            actor.Play();
            return actor;
        }
    }

    public abstract partial class KizunaValleyActor
    {
        /// <summary>The model the scene made, with the jutsu in its hand.</summary>
        public GameObject Model
        {
            get { return model; }
        }

        // The scene's steps: the model with the jutsu in its hand child, the jutsu formed, the two
        // jutsu met and held (share 0 to 1), the burst, and a puff at the clash point.
        internal void Play()
        {
            model = MakeModel();
            if (model && jutsuPrefab)
            {
                ChildLocator children = model.GetComponent<ChildLocator>();
                Transform hand = children ? children.FindChild(handChild) : null;
                GameObject jutsu = Object.Instantiate(jutsuPrefab, hand ? hand : model.transform);
                jutsu.transform.localScale = Vector3.one * jutsuScale;
            }
            Formed();
            Met();
            for (int i = 0; i <= 4; i++)
            {
                Holding(i / 4f);
            }
            Burst();
            Puff(stage.Core, 1f);
        }
    }
}
