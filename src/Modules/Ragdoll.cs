using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Readies a model to fall as a ragdoll when its body dies.
    /// </summary>
    public static class Ragdoll
    {
        /// <summary>
        /// The model's bones that carry a rigidbody make up the ragdoll. They go on the ragdoll
        /// layer, so they collide with the world and not with bodies, and the RagdollController
        /// the death state starts is given them.
        /// </summary>
        public static void Setup(GameObject model)
        {
            List<Transform> bones = new List<Transform>();
            foreach (Rigidbody rigidbody in model.GetComponentsInChildren<Rigidbody>(true))
            {
                rigidbody.gameObject.layer = LayerIndex.ragdoll.intVal;
                bones.Add(rigidbody.transform);
            }

            RagdollController ragdollController = model.GetComponent<RagdollController>();
            if (!ragdollController) ragdollController = model.AddComponent<RagdollController>();
            ragdollController.bones = bones.ToArray();
        }
    }
}
