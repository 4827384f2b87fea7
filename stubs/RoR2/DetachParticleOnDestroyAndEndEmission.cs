// Stand-in for the game (RoR2)'s RoR2.DetachParticleOnDestroyAndEndEmission: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class DetachParticleOnDestroyAndEndEmission : global::UnityEngine.MonoBehaviour
    {
        public ParticleSystem particleSystem;
    }
}
