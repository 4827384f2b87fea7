// Stand-in for the game (RoR2)'s RoR2.Orbs.OrbManager: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;
using RoR2.Orbs;

namespace RoR2.Orbs
{
    /// <summary>
    /// Flies orbs: each arrives (OnArrival) on the first fixed step at least its duration after
    /// AddOrb. The instance is made on first use, on a GameObject of its own.
    /// </summary>
    public partial class OrbManager : global::UnityEngine.MonoBehaviour
    {
        private static OrbManager instanceField;
        private readonly List<Orb> orbs = new List<Orb>();

        public static OrbManager instance
        {
            get
            {
                if (!instanceField) instanceField = new GameObject("OrbManager").AddComponent<OrbManager>();
                return instanceField;
            }
            set => instanceField = value;
        }

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orb.age = 0f;
            orbs.Add(orb);
        }

        private void FixedUpdate()
        {
            foreach (Orb orb in orbs.ToArray())
            {
                orb.age += Time.fixedDeltaTime;
                if (orb.age < orb.duration) continue;
                orbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }
}
