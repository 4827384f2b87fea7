/*
 * Keeps one lightning effect on a named model anchor and one tracked sound for as long as the
 * body's "Body" state machine is in a state that implements IChidoriState. Light first clears the
 * old effect, then puts a new effect at zero offset under the anchor and turns on the check in
 * Update. Update clears the effect and the sound as soon as that state is gone. Chirp stores the
 * sound's playing id so that Clear can stop it.
 */
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Holds the lightning effect on its anchor while a Chidori state runs, and clears it
    // (and its sound) once the body leaves that state.
    public class SasukeCast : MonoBehaviour
    {
        public GameObject lightning;
        public Vector3 wallInto;

        private bool active;
        private EntityStateMachine bodyMachine;
        /// <summary>
        /// A value of 0 means no sound is being tracked.
        /// </summary>
        private uint chirp;

        public void Chirp(uint playingId)
        {
            chirp = playingId;
        }

        public static SasukeCast Get(GameObject body)
        {
            SasukeCast cast = body.GetComponent<SasukeCast>();
            return cast ? cast : body.AddComponent<SasukeCast>();
        }

        public void Light(ChildLocator childLocator, GameObject prefab, string anchor)
        {
            // Clearing first keeps at most one effect per body and stops any earlier sound.
            Clear();

            Transform mount = childLocator ? childLocator.FindChild(anchor) : null;
            // If the anchor or the prefab is missing, the component stays inactive and Update does
            // nothing.
            if (!mount || !prefab)
            {
                return;
            }

            lightning = UnityEngine.Object.Instantiate(prefab, mount);
            lightning.transform.localPosition = Vector3.zero;
            lightning.transform.localRotation = Quaternion.identity;
            active = true;
        }

        public void Clear()
        {
            if (lightning)
            {
                UnityEngine.Object.Destroy(lightning);
            }

            lightning = null;
            active = false;

            if (chirp != 0)
            {
                // Stops only the stored sound, with a 150 ms Wwise transition. The id is then
                // zeroed so a second Clear doesn't stop it again.
                AkSoundEngine.StopPlayingID(chirp, 150);
                chirp = 0;
            }
        }

        private void Update()
        {
            if (!active)
            {
                return;
            }

            // The lookup is cached. Until it finds the machine it runs again every frame, and each
            // of those frames clears the effect through the check below.
            if (!bodyMachine)
            {
                bodyMachine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            }

            if (!bodyMachine || !(bodyMachine.state is IChidoriState))
            {
                Clear();
            }
        }

        /// <summary>
        /// Stops the effect and the sound from outliving the component.
        /// </summary>
        private void OnDestroy()
        {
            Clear();
        }
    }
}
