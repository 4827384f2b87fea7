// Stand-in for the game (RoR2)'s RoR2.ShakeEmitter: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // A camera shake: there is no camera, so it only holds what it was made with.
    public partial class ShakeEmitter
    {
        private Vector3 position;
        private Wave wave;
        private float duration;
        private float radius;
        private bool amplitudeTimeDecay;

        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool amplitudeTimeDecay)
        {
            return new ShakeEmitter { position = position, wave = wave, duration = duration, radius = radius, amplitudeTimeDecay = amplitudeTimeDecay };
        }
    }
}
