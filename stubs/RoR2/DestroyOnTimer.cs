// Stand-in for the game (RoR2)'s RoR2.DestroyOnTimer: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // Destroys its object once duration seconds of fixed steps have passed.
    public partial class DestroyOnTimer : global::UnityEngine.MonoBehaviour
    {
        public float duration;
        private float age;

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age >= duration) Destroy(gameObject);
        }
    }
}
