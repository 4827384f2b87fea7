using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Lets a trail emit for a while, then stops it and removes the object once the trail
    // has faded.
    public class FadingTrail : MonoBehaviour
    {
        public float emitFor = 0.4f;

        private TrailRenderer trail;
        private float age;

        private void Awake()
        {
            trail = GetComponent<TrailRenderer>();
        }

        private void Update()
        {
            age += Time.deltaTime;

            if (!trail || age < emitFor)
            {
                return;
            }

            trail.emitting = false;

            // Removed only after the last emitted point has lived out the trail's time, so the
            // trail fades out rather than vanishing.
            if (age > emitFor + trail.time)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
}
