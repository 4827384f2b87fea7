/*
 * Carries three tunable values with defaults for other code to read; it does nothing itself.
 */
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    public class GroundFireSource : MonoBehaviour
    {
        public float damageCoefficient = 5f;
        public float radius = 5f;
        public float reach = 3f;
    }
}
