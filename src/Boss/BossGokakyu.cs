using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    // The great fireball: he makes the seals facing his target, then breathes a ball of fire that
    // travels along the ground toward where the target stood, blasts where it lands and leaves the
    // ground there burning.
    public class BossGokakyu : BossState {
        private bool breathing, thrown;

        // True until the fireball is away.
        internal bool WindingUp => !thrown;

        public override void OnEnter() {
            base.OnEnter();
            CharacterBody prey = TargetBody;
            if (prey) Face(prey.footPosition);
            Play("KatonSeals", 0.6f, 0.05f, "BufferEmpty");
            Say(SasukeVoiceLines.Katon, true);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            Hold();
            CharacterBody prey = TargetBody;
            if (!thrown && prey) Face(prey.footPosition); // he only turns to follow the target until the fire is thrown
            if (!breathing && fixedAge >= 0.6f) {
                breathing = true;
                Play("KatonDragon", 1.3f, 0.05f, "BufferEmpty");
            }
            // 0.99 s from entering, 0.39 s into the breath clip. The flag makes the throw happen
            // only once.
            if (breathing && !thrown && fixedAge >= 0.99f) {
                thrown = true;
                Util.PlaySound(SasukeSounds.fireBreath, gameObject);
                Throw(prey);
            }
            // Ends at 1.9 s whether or not a target was found.
            if (isAuthority && fixedAge >= 1.9f) outer.SetNextStateToMain();
        }

        // The shot: a ball of fire from hand height toward the target, as far as the ground lets it
        // roll; where it lands it blasts, sets the ground burning and shakes the camera.
        private void Throw(CharacterBody prey) {
            // Runs on the server only; the face-turning and sound above happen everywhere.
            if (!NetworkServer.active) return;
            Vector3 origin = BossVfx.Ground(characterBody.footPosition, 2f, 8f);
            // With no target, it aims 30 units straight ahead.
            Vector3 target = prey ? prey.footPosition : origin + Forward * 30f;
            Vector3 way = BossStrike.Flat(target - origin);
            // A target straight above, below or on the same spot flattens to almost nothing, so he
            // throws forward instead.
            way = way.sqrMagnitude > 0.01f ? way.normalized : Forward;
            Vector3 crown = Vector3.up * 4.5f * 0.8f; // the ball starts and ends at hand height
            // Starts 4.5 beyond his radius so the ball appears outside his body.
            float thrownR = characterBody.radius + 4.5f;
            Vector3 start = origin + way * thrownR + crown;
            // Never shorter than thrownR + 4, so the end is past the start even when the ground
            // stops at once. A radius of 3 gives at least 11.5.
            float roll = Mathf.Max(thrownR + 4f, Roll(origin, way, 70f));
            Vector3 end = BossVfx.Ground(origin + way * roll, 4f, 12f);
            Vector3 endHand = end + crown;
            // The ball moves at 15 units per second: a 30-unit path takes 2 s.
            float time = Vector3.Distance(start, endHand) / 15f;
            BossVfx.Fire(start, endHand, time, 4.5f, 0f);
            CharacterBody owner = characterBody;
            // The landing callback checks owner because he may be gone by the time the ball
            // arrives.
            BossStrike.BallRun.Begin(owner, start, endHand, time, 5f, 3f, () => {
                if (!owner) return;
                BossStrike.Blast(owner, end, 10f, 6f, 1500f, 700f, BossStrike.Burning(DamageTypeCombo.Generic), 1f);
                BossStrike.GroundRun.Begin(owner, end, 10f, 5f, 1f, false);
                if (SasukeAssets.groundFireSound) EffectManager.SimpleSoundEffect(SasukeAssets.groundFireSound.index, end, true);
                BossStrike.Shake(end, 2.5f, 0.4f, 60f);
            } );
            SasukeBossClouds.Raise(characterBody);
        }

        // How far the fireball can roll: walks out along the way in steps of 2 and stops before a step
        // whose ground is missing, climbs more than 2.5 or drops more than 3.
        private static float Roll(Vector3 from, Vector3 way, float most) {
            Vector3 at = from;
            // Checks every 2 units up to most, so 35 probes for 70. d - 2 is the last good
            // distance, or 0 if the first probe fails.
            for (float d = 2f; d <= most; d += 2f) {
                Ray down = new Ray(from + way * d + Vector3.up * 6f, Vector3.down);
                // Each probe drops 12 units from 6 above the start's height, so ground more than 6
                // above or below the start is missed. Climb and drop are measured from the
                // previous hit, so a gentle slope can go on for any length.
                if (!Physics.Raycast(down, out RaycastHit hit, 12f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) || hit.point.y < at.y - 3f || hit.point.y > at.y + 2.5f) return d - 2f;
                at = hit.point;
            }
            return most;
        }

        public override void OnExit() {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
