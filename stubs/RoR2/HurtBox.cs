// Stand-in for the game (RoR2)'s RoR2.HurtBox: the members the mod calls, not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// Where a body can be struck. Attacks and searches find every enabled HurtBox on an active
    /// object whose healthComponent is alive. Its shape is the collider on its object (as the
    /// physics queries see it), else a sphere of its body's radius around its position.
    /// </summary>
    public partial class HurtBox : global::UnityEngine.MonoBehaviour
    {
        public DamageModifier damageModifier;
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public int indexInGroup;
        public bool isBullseye;
        public bool isSniperTarget;

        private static readonly List<HurtBox> enabledList = new List<HurtBox>();

        internal TeamIndex teamIndex => healthComponent ? TeamComponent.GetObjectTeam(healthComponent.gameObject) : TeamIndex.None;

        private void OnEnable()
        {
            if (!enabledList.Contains(this)) enabledList.Add(this);
        }

        private void OnDisable()
        {
            enabledList.Remove(this);
        }

        // The hurtboxes that can be hit now.
        internal static List<HurtBox> Live()
        {
            var live = new List<HurtBox>();
            foreach (HurtBox box in enabledList)
            {
                if (box && box.enabled && box.gameObject.activeInHierarchy && box.healthComponent && box.healthComponent.alive) live.Add(box);
            }
            return live;
        }

        // The point of the hurtbox nearest to point (point itself when inside).
        internal Vector3 ClosestPoint(Vector3 point)
        {
            Collider shape = GetComponent<Collider>();
            if (shape && shape.WorldShape(out _, out _, out _)) return shape.ClosestPoint(point);
            CharacterBody body = healthComponent ? healthComponent.body : null;
            float radius = body ? body.radius : 0f;
            Vector3 center = transform.position;
            Vector3 offset = point - center;
            float distance = offset.magnitude;
            return distance <= radius ? point : center + offset / distance * radius;
        }

        /// <summary>
        /// How far the hurtbox is from another convex shape, given by its nearest-point function;
        /// 0 when they meet. onOther is the other shape's point nearest the hurtbox. The nearest
        /// points are found by projecting from one shape to the other and back.
        /// </summary>
        internal float Gap(Func<Vector3, Vector3> other, out Vector3 onOther)
        {
            Vector3 mine = transform.position;
            onOther = other(mine);
            for (int i = 0; i < 8; i++)
            {
                mine = ClosestPoint(onOther);
                onOther = other(mine);
            }
            return (mine - onOther).magnitude;
        }

        public enum DamageModifier
        {
            Normal,
        }
    }
}
