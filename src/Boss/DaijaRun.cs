/*
 * a standalone object created by Begin that does the snake's damage on the server. It destroys
 * itself when the server is inactive or the owner is gone or dead, and otherwise once the
 * timeline's end is reached. Its age counts fixed steps from creation and is compared against
 * BossSnake.Timeline. Within the sweep window it hits foes near the rim whose angle past
 * startAngle is inside the arc swept so far. The swept set limits each foe to one sweep hit. Once,
 * at bite + 0.225 s, it hits along a strip across the arena.
 */
using System.Collections.Generic;
using KizunaMod;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // server-side timing of the snake's hits: the sweep along the rim, then the bite across
    public class DaijaRun : MonoBehaviour
    {
        private CharacterBody owner;

        private Vector3 center;

        private Vector3 entry;

        private Vector3 across;

        private Vector3 rim;

        private float radius;

        private float age;

        private float startAngle;

        private bool bitten;

        private readonly HashSet<HealthComponent> swept = new HashSet<HealthComponent>();
        /// <summary>
        /// sets startAngle, the entry direction in degrees on the xz plane. It places the bite's
        /// rim point 300° further round, where the sweep stops, and points across inward from
        /// there. Example: with entry along +x, startAngle is 0 and the rim point is at 300°.
        /// </summary>
        internal static void Begin(CharacterBody owner, Vector3 center, float radius, Vector3 entry)
        {
            DaijaRun run = new GameObject("SasukeBossDaija").AddComponent<DaijaRun>();
            run.owner = owner;
            run.center = center;
            run.radius = radius;
            run.entry = entry;
            run.startAngle = Mathf.Atan2(entry.z, entry.x) * Mathf.Rad2Deg;
            float angle = (run.startAngle + 300f) * Mathf.Deg2Rad;
            Vector3 outward = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
            run.rim = center + outward * radius;
            run.across = -outward;
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !owner || !owner.healthComponent || !owner.healthComponent.alive)
            {
                Object.Destroy(base.gameObject);
                return;
            }
            // age counts fixed steps from creation.
            age += Time.fixedDeltaTime;
            BossSnake.Times timeline = BossSnake.Timeline;
            if (age >= timeline.sweep && age <= timeline.sweepEnd + 0.1f)
            {
                // the sweep covers 0..300° over 2.2 s, so 1.1 s in it reaches 150°. Hits continue
                // until 0.1 s past sweepEnd.
                Sweep(Mathf.Clamp01((age - timeline.sweep) / 2.2f) * 300f);
            }
            if (!bitten && age >= timeline.bite + 0.225f)
            {
                bitten = true;
                // a local copy for the lambdas to capture.
                Vector3 across = this.across;
                // the strip starts at the rim point, heads along across and is given the arena
                // diameter as its length. Hit foes are thrown along across with 2600 and upward
                // with 900.
                BossStrike.Hit(owner, (CharacterBody body) => BossStrike.InStrip(rim, across, radius * 2f, 3f, body, 8f), 5f, (CharacterBody body) => across * 2600f + Vector3.up * 900f, DamageTypeCombo.Generic, 1f, null, SasukeAssets.hitSparkEffect);
                BossStrike.Shake(center, 3f, 0.4f, 80f);
            }
            if (age >= timeline.end)
            {
                Object.Destroy(base.gameObject);
            }
        }

        private void Sweep(float sweptAngle)
        {
            // the ring runs from 6 units inside the radius to 3 outside, widened inward by the
            // foe's radius, within −5..6 vertically. Hits push foes toward the center.
            float inner = radius - 6f;
            BossStrike.Hit(owner, delegate (CharacterBody body)
            {
                Vector3 offset = body.footPosition - center;
                if (offset.y < -5f || offset.y > 6f)
                {
                    return false;
                }
                float distance = BossStrike.Flat(offset).magnitude;
                if (distance < inner - body.radius || distance > radius + 3f)
                {
                    return false;
                }
                // Repeat wraps the angle relative to startAngle into 0..360, so the arc test still
                // works across the −180/180 seam that Atan2 produces.
                return Mathf.Repeat(Mathf.Atan2(offset.z, offset.x) * Mathf.Rad2Deg - startAngle, 360f) <= sweptAngle;
            }, 4f, (CharacterBody body) => BossStrike.Flat(center - body.footPosition).normalized * 2600f + Vector3.up * 600f, DamageTypeCombo.Generic, 1f, swept, SasukeAssets.hitSparkEffect);
        }
    }
}
