using System;
using System.Linq;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Small sparks crawling over the body. Every so often a spark flicks off a bone or runs
    /// along a bone-to-bone hop, so they trace the skeleton rather than a fixed ring.
    /// </summary>
    internal class BodyCurrent
    {
        private const float interval = 0.07f;

        /// <summary>Facial parts are excluded: a spark across a face reads as damage, not charge.</summary>
        private static readonly string[] faceBones =
        {
            "eye", "lid", "lip", "mouth", "jaw", "tooth", "tongue",
            "cheek", "brow", "kao", "face",
        };

        private readonly Transform[] bones;
        
        private float next;

        public BodyCurrent(Transform model)
        {
            // The skinned mesh with the most bones is taken as the body.
            SkinnedMeshRenderer body = model
                ? model.GetComponentsInChildren<SkinnedMeshRenderer>()
                    .OrderByDescending(s => s.bones.Length).FirstOrDefault()
                : null;
            // This is a case-insensitive substring match, so any bone name containing one of these
            // words is dropped. With no renderer the array is empty and Tick does nothing.
            bones = body
                ? body.bones.Where(b => b && !faceBones.Any(
                    f => b.name.ToLowerInvariant().Contains(f))).ToArray()
                : new Transform[0];
        }

        public void Tick(float time)
        {
            if (bones.Length < 2 || time < next)
            {
                return;
            }

            // The next spark comes 0.049 to 0.098s later. Inside the loop below, next names a
            // local bone, not this field.
            next = time + interval * UnityEngine.Random.Range(0.7f, 1.4f);

            Transform node = bones[UnityEngine.Random.Range(0, bones.Length)];

            // Some sparks only flick off a single bone; the rest hop between nearby bones so
            // the skeleton shape stays readable.
            if (UnityEngine.Random.value < 0.3f)
            {
                float length = UnityEngine.Random.Range(0.25f, 0.4f);
                LightningBolt.Create(node.position,
                    node.position + UnityEngine.Random.onUnitSphere * length,
                    0.025f, 0.08f, false, false);
                return;
            }
            
            // Reject bone pairs too close together (creates blobby loops) and too far apart
            // (creates lines between distant bones that ignore where the body bends).
            for (int attempt = 0; attempt < 6; attempt++)
            {
                Transform next = bones[UnityEngine.Random.Range(0, bones.Length)];
                float gap = Vector3.Distance(node.position, next.position);
                if (gap > 0.2f && gap < 0.6f)
                {
                    LightningBolt.Create(node.position, next.position, 0.03f, 0.1f, true, false);
                    return;
                }
            }
        }
    }
}
