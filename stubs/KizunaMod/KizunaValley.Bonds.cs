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
        /// registered factory, forms its jutsu now and plays on as the world ticks. Returns the
        /// actor, or null for an unknown id.
        /// </summary>
        public static KizunaValleyActor Play(string id)
        {
            if (!actors.TryGetValue(id, out (bool flag, Func<KizunaValleyActor> factory) entry))
            {
                return null;
            }
            KizunaValleyActor actor = entry.factory();
            actor.Begin();
            new GameObject("KizunaValleyScene").AddComponent<KizunaValleyScene>().actor = actor;
            return actor;
        }
    }

    public abstract partial class KizunaValleyActor
    {
        // The scene's times, the stand-in's own: the jutsu meet 1 s in and hold until the burst at
        // 3 s; the scene ends at 4 s and takes the model with it.
        internal const float meetAt = 1f;
        internal const float burstAt = 3f;
        internal const float endAt = 4f;

        private bool met;
        private bool burst;

        /// <summary>The model the scene made, with the jutsu in its hand.</summary>
        public GameObject Model
        {
            get { return model; }
        }

        // The model with the jutsu in its hand child, and the jutsu formed.
        internal void Begin()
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
        }

        // One tick of the scene at its age: the two jutsu meet, are held (share 0 to 1) each tick,
        // then burst with a puff at the clash point. False once the scene has ended.
        internal bool Tick(float age)
        {
            if (!met && age >= meetAt)
            {
                met = true;
                Met();
            }
            if (met && !burst && age < burstAt)
            {
                Holding((age - meetAt) / (burstAt - meetAt));
            }
            if (!burst && age >= burstAt)
            {
                burst = true;
                Burst();
                Puff(stage.Core, 1f);
            }
            if (age < endAt)
            {
                return true;
            }
            if (model)
            {
                Object.Destroy(model);
            }
            return false;
        }
    }

    // The scene running: its actor's steps, one tick of the world at a time.
    internal class KizunaValleyScene : MonoBehaviour
    {
        internal KizunaValleyActor actor;
        private float age;

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (!actor.Tick(age))
            {
                Destroy(gameObject);
            }
        }
    }
}
