/*
 * Four of the rival boss's attacks, each a BossState timed by fixedAge in FixedUpdate. Animations,
 * sounds and moving the body by PlaceFeet run on every instance. Hits, blasts and effects go
 * through BossStrike only while NetworkServer.active, and only the authority leaves the state,
 * either to main or to a BossRest. BossKaton exposes WindingUp, which SasukeBossCurse reads so
 * that hits taken between a fireball's wind-up and its throw drain the Cursed Seal's bar. Chidori
 * Blade and the claw strikes can be cut off at Skill priority; Katon and the gust only at Death.
 */
using HG;
using RoR2;
using SasukeShippudenMod.Modules;
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // Chidori Blade: a charge, then a short lunge along the ground he faces and one thrust through a narrow strip in front of him.
    public class BossChidoriBlade : BossState
    {
        /// <summary>
        /// start and way are fixed on entry, so the lunge and the thrust follow the facing he had
        /// then even if the target moves; lunge is the distance Floor allowed.
        /// </summary>
        private Vector3 start, way; private float lunge; private bool lunging, thrust;
        private float lungeAt;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody t = TargetBody; if (t) Turn(t.footPosition, 30f);
            // Floor caps the 6-unit lunge where the ground drops, rises or ends.
            way = Forward; start = characterBody.footPosition; lunge = Floor(start, way, 6f);
            Play("ChidoriBladeStart", 0.75f, 0.06f, "BufferEmpty"); Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            BladeCurrent.Keep(gameObject, 2.15f);
        }

        // How far he can go in the direction he's facing and still find level ground under him.
        private static float Floor(Vector3 from, Vector3 way, float most)
        {
            // Probes each whole unit from 1 to most, casting 8 units down from 4 above the point.
            // The first spot with no world hit, or a height step over 2, stops the walk, backed
            // off by 1.5. Example: a ledge first found at d = 3 gives 1.5, and a failure at d = 1
            // gives 0, so he thrusts in place.
            for (float d = 1f; d <= most; d++) if (!Physics.Raycast(from + way * d + Vector3.up * 4f, Vector3.down, out RaycastHit h, 8f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) || Mathf.Abs(h.point.y - from.y) > 2f)
                return Mathf.Max(0f, d - 1.5f);
            return most;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Three phases: he holds for 0.75 s of charge, slides for 0.2 s, then holds 0.9 s
            // after the thrust before the authority returns to main, about 1.85 s in all.
            if (!lunging)
            {
                Hold();
                if (fixedAge >= 0.75f) { lunging = true; lungeAt = fixedAge; Play("ChidoriBladeLunge", 0.2f, 0.04f, "BufferEmpty"); Util.PlaySound(SasukeSounds.chidoriDash, gameObject); Say(SasukeVoiceLines.ChidoriBlade, true); }
                return;
            }
            // t runs from 0 to 1 over 0.2 s from lungeAt, moving the feet linearly from start to
            // start + way * lunge; the thrust fires on the tick t reaches 1.
            if (!thrust) { float t = Mathf.Clamp01((fixedAge - lungeAt) / 0.2f); PlaceFeet(start + way * lunge * t); if (t >= 1f) Thrust(); return; }
            Hold();
            if (isAuthority && fixedAge - lungeAt - 0.2f >= 0.9f) outer.SetNextStateToMain();
        }

        private void Thrust()
        {
            thrust = true;
            Play("ChidoriBladeThrust", 1.1f, 0.03f, "BufferEmpty");
            // The thrust animation plays everywhere, but only the server strikes.
            if (!NetworkServer.active) return;
            Vector3 from = start, way = this.way;
            float hit = 14f;
            // The 14-unit strip is measured from where the lunge began, not where it ended, so it
            // covers the ground he slid over and reaches past it. The force pushes along the lunge
            // and up, and the hit sound plays only if at least one body was struck.
            if (BossStrike.Hit(characterBody, b => BossStrike.InStrip(from, way, hit, 2.25f, b, 6f),
                3f, b => way * 3200f + Vector3.up * 600f, DamageTypeCombo.GenericPrimary, 1f, null, SasukeAssets.hitSparkEffect) > 0)
                EffectManager.SimpleSoundEffect(SasukeAssets.bladeLightningHitSound.index, characterBody.corePosition, true);
            // lift raises the bolt from foot height to core height; the bolt is drawn back from
            // the strip's far end to where he stopped.
            Vector3 lift = Vector3.up * (characterBody.corePosition.y - characterBody.footPosition.y);
            BossVfx.Bolt(from + way * hit + lift, from + way * lunge + lift, 2f);
            BossStrike.Shake(characterBody.corePosition, 2f, 0.3f, 30f);
        }

        public override void OnExit() { Release(0.15f); base.OnExit(); }
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Skill; }
    }

    // Katon: three fireballs thrown at the target's ground, each landing a second later and leaving the ground burning.
    public class BossKaton : BossState
    {
        /// <summary>
        /// breaths counts fireballs wound up (animation started), and thrown counts those released.
        /// </summary>
        private int breaths, thrown;
        // True while a fireball has been wound up but not yet thrown.
        internal bool WindingUp { get { return thrown < breaths; } }

        public override void OnEnter()
        {
            base.OnEnter();
            Say(SasukeVoiceLines.Katon, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold(); CharacterBody t = TargetBody; if (t) Face(t.footPosition);
            // Breath i starts at i * 0.9 s and its throw follows 0.315 s later. That gives
            // wind-ups at 0, 0.9 and 1.8 and throws at 0.315, 1.215 and 2.115, so WindingUp is
            // true for three 0.315 s windows. The while loops catch up if one tick passes several
            // marks.
            while (breaths < 3 && fixedAge >= breaths * 0.9f) { breaths++; Play("KatonFireball", 0.9f, 0.05f, "BufferEmpty"); }
            while (thrown < 3 && fixedAge >= thrown * 0.9f + 0.315f) Throw(thrown++);
            // At 2.7 s, after the last throw, he rests for 0.8 s with the same target.
            if (isAuthority && fixedAge >= 2.7f) outer.SetNextState(new BossRest { target = target, duration = 0.8f });
        }

        // Fired from the mouth at the ground under the target; the blast and the burning ground come when it lands.
        private void Throw(int index)
        {
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (!NetworkServer.active) return;
            CharacterBody t = TargetBody;
            Transform mouth = Child("MouthPoint");
            Vector3 from = mouth ? mouth.position : characterBody.corePosition + Forward * 2f;
            // The landing spot is taken at the throw, so a target that moves during the one-second
            // flight escapes the blast. With no target, the spot is ground found near a point 15
            // units ahead.
            Vector3 spot = t ? BossState.GroundUnder(t) : BossVfx.Ground(characterBody.footPosition + Forward * 15f, 10f, 40f);
            BossVfx.Fire(from, spot, 1f, 1.8f, 1.5f);
            CharacterBody owner = characterBody;
            // spot and owner are captured in locals because the delayed action can run after this
            // state has exited. owner is checked since the body may be gone by then. The 1 s delay
            // matches the flight time passed to BossVfx.Fire.
            BossStrike.After(1f, () =>
            {
                if (!owner) return;
                BossStrike.Blast(owner, spot, 6f, 3.5f, 1200f, 500f,
                    BossStrike.Burning(DamageTypeCombo.Generic), 1f);
                BossStrike.GroundRun.Begin(owner, spot, 4.8f, 3f, 1f, false);
                if (SasukeAssets.groundFireSound) EffectManager.SimpleSoundEffect(SasukeAssets.groundFireSound.index, spot, true);
            });
            // Only the first throw raises the clouds.
            if (index == 0) SasukeBossClouds.Raise(characterBody);
        }

        public override void OnExit() { Release(0.2f); base.OnExit(); }
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Death; }
    }

    // Wing gust: after a flap he is carried back away from the target and blows everyone around his take-off point away from him.
    public class BossGust : BossState
    {
        private bool gusted;
        private float gustAt;
        private Vector3 from, to;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody t = TargetBody; if (t) Face(t.corePosition);
            Play("SealFlap", 1.25f, 0.06f, "BufferEmpty");
            Modules.StormVoice.Say(gameObject, SasukeVoiceLines.FormFlap, 1f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // He holds for 0.9 s through the flap, then gusts; the eased carry lasts 0.35 s, and
            // the authority leaves 1.55 s after the gust.
            if (!gusted) { Hold(); if (fixedAge >= 0.9f) Gust(); return; }
            float t = (fixedAge - gustAt) / 0.35f;
            if (t < 1f) PlaceFeet(BossState.Ease(from, to, t)); else Hold();
            if (isAuthority && fixedAge - gustAt >= 1.55f) outer.SetNextStateToMain();
        }

        private void Gust()
        {
            gusted = true;
            gustAt = fixedAge;
            Util.PlaySound(CursedSealSounds.flap, gameObject);
            Util.PlaySound(CursedSealSounds.clawBigSwing, gameObject);
            // Carried back and up away from the target, stopping short of any wall behind him.
            from = characterBody.footPosition;
            CharacterBody t = TargetBody;
            Vector3 away = t ? BossStrike.Flat(from - t.footPosition) : -Forward;
            // If he stands on the target, the flat offset is near zero and he is pushed straight
            // back from his facing instead.
            away = away.sqrMagnitude > 0.01f ? away.normalized : -Forward;
            Vector3 travel = away * 14f + Vector3.up * 3f;
            // Example: a wall 5 units along the 14-back, 3-up path shortens the carry to 4 units
            // in the same direction, and a wall within 1 unit leaves him in place.
            if (Physics.SphereCast(characterBody.corePosition, characterBody.radius, travel.normalized, out RaycastHit wall, travel.magnitude, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                travel = travel.normalized * Mathf.Max(0f, wall.distance - 1f);
            to = from + travel;
            if (!NetworkServer.active) return;
            Vector3 core = characterBody.corePosition;
            Vector3 ground = BossVfx.Ground(from, 2f, 20f);
            // Strikes everyone in a 13-radius circle on the ground under the take-off point,
            // knocking them away from his core.
            BossStrike.Hit(characterBody, b => BossStrike.InCircle(ground, 13f, b, 10f, 6f), 1.5f, BossStrike.Away(core, 2400f, 800f),
                DamageTypeCombo.Generic, 1f, null, CursedSealContent.hitSparkEffect);
            // Eight effects, 45 degrees apart, ring the full circle around him.
            if (CursedSealContent.gustEffect)
                for (int i = 0; i < 8; i++)
                    EffectManager.SpawnEffect(CursedSealContent.gustEffect, new EffectData { origin = core, rotation = Quaternion.Euler(0f, i * 45f, 0f), scale = 3f }, true);
            BossStrike.Shake(core, 1.5f, 0.3f, 40f);
        }

        public override void OnExit() { Release(0.2f); base.OnExit(); }
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Death; }
    }

    // Two claw strikes in a row, each turning to the target first; the last swipe of the last strike knocks back hard.
    public class BossSealStrikes : BossState
    {
        private static readonly string[] states = new string[] { "SealStrike3", "SealStrike4" };
        /// <summary>
        /// blow starts at -1 so the first Next makes it 0; hits counts the swipes already dealt in
        /// the current blow.
        /// </summary>
        private int blow = -1, hits;
        private float blowStart, duration, firstHit;
        private bool paced, recovering;

        public override void OnEnter()
        {
            base.OnEnter();
            Next();
        }

        private void Next()
        {
            blow++;
            blowStart = fixedAge;
            hits = 0;
            // The opener may turn him fully round to face the target, while the follow-up turns at
            // most 30.
            CharacterBody t = TargetBody; if (t) Turn(t.footPosition, blow == 0 ? 180f : 30f);
            float first = SasukeBossValues.strikeHits[blow][0];
            // strikeHits holds each blow's swipe points as shares of its duration. The opener's
            // first swipe is pinned at 0.55 s: the clip is given 0.55 / first, whose first share
            // is 0.55 s (first = 0.25 gives 2.2). The rest of the blow then takes
            // strikeDurations[0] * (1 - first).
            if (blow == 0)
            {
                firstHit = 0.55f;
                duration = 0.55f + SasukeBossValues.strikeDurations[0] * (1f - first);
                Play(states[0], 0.55f / first, 0.1f, "BufferEmpty");
            }
            else
            {
                duration = SasukeBossValues.strikeDurations[blow];
                firstHit = duration * first;
                Play(states[blow], duration, 0.06f, "BufferEmpty");
            }
            bool finisher = blow == states.Length - 1;
            Modules.StormVoice.Say(gameObject, finisher ? SasukeVoiceLines.FormFinisher : SasukeVoiceLines.FormGrunt, finisher ? 1f : 0.5f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            float age = fixedAge - blowStart;
            if (recovering)
            {
                if (isAuthority && age >= 0.7f) outer.SetNextStateToMain();
                return;
            }
            // Once the opener's first swipe is reached, Pace retimes its clip to
            // strikeDurations[0], the span the later swipes are measured on.
            if (blow == 0 && !paced && age >= firstHit) { paced = true; Pace(states[0], SasukeBossValues.strikeDurations[0]); }
            float[] at = SasukeBossValues.strikeHits[blow];
            // Swipe k lands at firstHit + (at[k] - at[0]) * the blow's duration, so later swipes
            // keep their spacing whatever the first was stretched to. Example: at = {0.3, 0.5}
            // with duration 1 puts the second swipe 0.2 s after the first. Several swipes can fire
            // in one tick if it lagged.
            while (hits < at.Length && age >= firstHit + (at[hits] - at[0]) * SasukeBossValues.strikeDurations[blow])
            {
                hits++;
                Swipe(blow == states.Length - 1 && hits == at.Length);
            }
            if (age >= duration)
            {
                // After the second blow he recovers for 0.7 s from here before the authority
                // returns to main.
                if (blow < states.Length - 1) { Next(); return; }
                recovering = true;
                blowStart = fixedAge;
            }
        }

        private void Swipe(bool last)
        {
            Util.PlaySound(last ? CursedSealSounds.clawBigSwing : CursedSealSounds.clawSwing, gameObject);
            if (!NetworkServer.active) return;
            // The sector's apex sits 1.5 units behind his core, so bodies pressed against him
            // still fall inside it, and its reach grows with his radius.
            Vector3 apex = characterBody.corePosition - Forward * 1.5f;
            Vector3 forward = Forward;
            if (BossStrike.Hit(characterBody, b => BossStrike.InSector(apex, forward, 9f + characterBody.radius, 75f, b, 6f),
                SasukeBossValues.strikeDamages[blow], b => last ? forward * 2400f + Vector3.up * 600f : forward * 500f,
                DamageTypeCombo.Generic, 1f, null, CursedSealContent.hitSparkEffect) > 0 && CursedSealContent.clawHitSound)
                EffectManager.SimpleSoundEffect(CursedSealContent.clawHitSound.index, characterBody.corePosition, true);
        }

        public override void OnExit() { Release(0.15f); base.OnExit(); }
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Skill; }
    }
}
