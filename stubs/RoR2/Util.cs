// Stand-in for the game (RoR2)'s RoR2.Util: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using Random = UnityEngine.Random;

namespace RoR2
{
    /// <summary>
    /// The game's helpers. Sounds are not played: each event name asked for is recorded in
    /// <see cref="playedSounds"/>, in order, for the host to read.
    /// </summary>
    public partial class Util
    {
        public static readonly List<string> playedSounds = new List<string>();

        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(soundString)) return 0;
            playedSounds.Add(soundString);
            return (uint)playedSounds.Count;
        }

        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat)
        {
            return PlaySound(soundString, gameObject);
        }

        // LookRotation that gives identity for a zero vector instead of failing.
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward);
        }

        // A roll of percentChance in 100.
        internal static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        {
            return percentChance > 0f && Random.Range(0f, 100f) <= percentChance;
        }

        // A raycast that passes through the body's own colliders: a hit on them casts on past it.
        public static bool CharacterRaycast(GameObject bodyObject, Ray ray, out RaycastHit hitInfo, float maxDistance, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3 origin = ray.origin;
            float travelled = 0f;
            for (int i = 0; i < 8; i++)
            {
                if (!Physics.Raycast(origin, ray.direction, out hitInfo, maxDistance - travelled, layerMask, queryTriggerInteraction)) return false;
                bool own = bodyObject && hitInfo.collider && hitInfo.collider.transform.IsChildOf(bodyObject.transform);
                if (!own)
                {
                    hitInfo.distance += travelled;
                    return true;
                }
                travelled += hitInfo.distance + 0.01f;
                origin = ray.origin + ray.direction * travelled;
            }
            hitInfo = default;
            return false;
        }
    }
}
