// Stand-in for the KizunaMod framework's Valley cinematic: its roster, actors and stage, not the real framework.
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>The Valley cinematic's roster: each character mod registers an actor for its fighter.</summary>
    public static partial class KizunaValley
    {
        // By id: the flag given at registration (its meaning isn't known from the callers) and the actor's maker.
        internal static readonly Dictionary<string, (bool flag, Func<KizunaValleyActor> factory)> actors =
            new Dictionary<string, (bool, Func<KizunaValleyActor>)>();

        public static void Register(string id, bool flag, Func<KizunaValleyActor> factory)
        {
            actors[id] = (flag, factory);
        }
    }

    /// <summary>Where the Valley clash is staged.</summary>
    public partial class KizunaValleyStage
    {
        /// <summary>How large the fighters stand in the scene.</summary>
        public float CharacterScale { get; set; } = 1f;
        /// <summary>The clash point between the two jutsu.</summary>
        public Vector3 Core { get; set; }
    }

    /// <summary>
    /// One fighter in the Valley cinematic: its model, the jutsu in its hand, and what it does as
    /// the jutsu forms, meets the other, holds and bursts. Visual only.
    /// </summary>
    public abstract partial class KizunaValleyActor
    {
        protected string handChild;
        protected GameObject jutsuPrefab;
        protected float jutsuScale = 1f;
        protected float jutsuGrowth;
        protected Color glow;
        protected KizunaValleyStage stage = new KizunaValleyStage();
        // The model MakeModel made, once the scene has it.
        protected GameObject model;

        protected virtual GameObject MakeModel()
        {
            return null;
        }

        protected virtual void Formed()
        {
        }

        protected virtual void Met()
        {
        }

        /// <summary>Called again and again while the clash holds; share runs 0 to 1.</summary>
        protected virtual void Holding(float share)
        {
        }

        protected virtual void Burst()
        {
        }

        protected virtual void Puff(Vector3 at, float size)
        {
        }

        /// <summary>A copy of a body prefab's display model, or null.</summary>
        protected GameObject ModelOf(GameObject bodyPrefab)
        {
            ModelLocator locator = bodyPrefab ? bodyPrefab.GetComponent<ModelLocator>() : null;
            if (!locator || !locator.modelTransform)
            {
                return null;
            }
            return UnityEngine.Object.Instantiate(locator.modelTransform.gameObject);
        }

        protected void Sound(string soundName)
        {
            Util.PlaySound(soundName, model);
        }

        /// <summary>Where the hand child of the model is, or the clash point without one.</summary>
        protected Vector3 Hand()
        {
            ChildLocator children = model ? model.GetComponent<ChildLocator>() : null;
            Transform hand = children ? children.FindChild(handChild) : null;
            return hand ? hand.position : stage.Core;
        }

        protected void Effect(GameObject prefab, Vector3 at, float scale, Quaternion rotation, bool transmit)
        {
            if (prefab)
            {
                EffectManager.SpawnEffect(prefab, new EffectData { origin = at, scale = scale, rotation = rotation }, transmit);
            }
        }
    }
}
