/*
 * Runs one character's part in a paired combo: a fireball is breathed at the mirror positions
 * supplied by KizunaCombos, ricochets between them, sets them alight, and a Chidori dash into the
 * target ends the combo. OnEnter places the character and works out where the dash ends and how
 * fast it moves. FixedUpdate then compares fixedAge with the named times in combo (katon, breath,
 * close, chidori, dash, hit) and starts each stage once its time has come. The counters
 * bouncesDone, segmentsBurnt and ticksDone drive while loops, so a slow tick can catch up on
 * several due events at once. Damage blasts fire only on the authority, while effects, sounds and
 * animation play on every instance.
 */
using EntityStates;
using HG;
using KizunaMod;
using RoR2;
using RoR2.Audio;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    public class MirrorFireballSasuke : KizunaPart, IChidoriState
    {
        /// <summary>
        /// Time after the katon mark before the fireball animation starts; it is also the crossfade
        /// length of the seals animation.
        /// </summary>
        private const float sealsLead = 0.2f;
        /// <summary>
        /// Divisor that turns the time left between the end of the seals and the breath into the
        /// fireball animation's playback value.
        /// </summary>
        private const float fireShare = 0.25f;
        private const float trailInterval = 0.03f;
        private const float ballSize = 1.5f;
        /// <summary>
        /// How far each ball waypoint is pulled from its mirror toward the target.
        /// </summary>
        private const float offGlass = 0.7f;
        /// <summary>
        /// The dash stops this far short of the target, on the line it arrives along.
        /// </summary>
        private const float hitShort = 1.4f;
        /// <summary>
        /// Captured in Breathe; the first ball segment starts here.
        /// </summary>
        private Vector3 mouth;
        private bool breathing;
        private bool dashing;
        private float nextTrail;
        /// <summary>
        /// Bounces handled so far; it runs up to n inclusive, so the last bounce only adds effects.
        /// </summary>
        private int bouncesDone;
        private int segmentsBurnt;
        private int ticksDone;
        private float dashSpeed;
        private Vector3 hitPoint;
        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            // Appear returns the spawn point, and the flash is placed one unit above it.
            Vector3 start = Appear(Frame(combo["sasukeSide"], -combo["standDistance"]));
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = start + Vector3.up, scale = 0.7f }, false);
            }
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            // hitPoint sits hitShort back from the target along the levelled direction from the
            // start point, so the dash ends beside the target rather than inside it.
            Vector3 side = Kizuna.Level(target - start, forward);
            hitPoint = target - side * hitShort;
            // The divisor is floored at 0.1 so close hit and dash times cannot produce an extreme
            // speed. For example, 10 units over a 0.5 s window gives 20 units per second.
            dashSpeed = Vector3.Distance(start, hitPoint) / Mathf.Max(0.1f, combo["hit"] - combo["dash"]);
        }
        /// <summary>
        /// Offsets the mirror position toward the target by offGlass, so fire effects appear just
        /// in front of the glass.
        /// </summary>
        private Vector3 AtMirror(int i)
        {
            Vector3 m = KizunaCombos.HakuMirror(combo, target, forward, i);
            return m + Kizuna.Level(target - m, forward) * offGlass;
        }
        /// <summary>
        /// Gives the ball's position at a time. Before the first bounce it moves from the mouth to
        /// the first mirror over the span from breath to the first bounce, with that span floored
        /// at 0.05. After the first bounce it moves along mirror-to-mirror segments.
        /// </summary>
        private Vector3 Ball(float time)
        {
            int n = KizunaCombos.HakuMirrorCount(combo);
            float first = KizunaCombos.FireballBounce(combo, 0);
            if (time < first)
            {
                return Vector3.Lerp(mouth, AtMirror(KizunaCombos.FireballMirror(combo, 0)),
                    Mathf.Clamp01((time - combo["breath"]) / Mathf.Max(0.05f, first - combo["breath"])));
            }
            // The segment index assumes bounces are bounceGap apart and is clamped to n-1. For
            // example, with first = 1.0, bounceGap = 0.2, time = 1.5 and n = 4, the index is
            // floor(2.5) = 2.
            int k = Mathf.Min(n - 1, Mathf.FloorToInt((time - first) / combo["bounceGap"]));
            float prog = Mathf.Clamp01((time - KizunaCombos.FireballBounce(combo, k)) / combo["bounceGap"]);
            return Vector3.Lerp(AtMirror(KizunaCombos.FireballMirror(combo, k)),
                AtMirror(KizunaCombos.FireballMirror(combo, k + 1)), prog);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            if (Passed("katon"))
            {
                PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate", sealsLead, 0.06f);
            }
            // The fireball animation starts once, sealsLead after katon. For example, with katon =
            // 0.2 and breath = 0.6, its playback value is (0.6 - 0.2 - 0.2) / 0.25 = 0.8.
            if (!breathing && fixedAge >= combo["katon"] + sealsLead)
            {
                breathing = true;
                PlayCrossfade("FullBody, Override", "KatonFireball", "Roll.playbackRate",
                    (combo["breath"] - combo["katon"] - sealsLead) / fireShare, 0.05f);
                StormVoice.Say(gameObject, SasukeVoiceLines.Katon);
            }
            // Breathe sits before the trail block, so the mouth position it stores is ready before
            // Ball reads it.
            if (Passed("breath")) Breathe();
            // n is also used by the catch-up loops below. Bounce runs for indices 0 through n.
            // BurnSegment runs for indices 0 through n-1, each halfway through its bounce gap.
            int n = KizunaCombos.HakuMirrorCount(combo);
            // Between breath and close, a fire puff marks the ball's current position at most once
            // every trailInterval.
            if (fixedAge >= combo["breath"] && fixedAge < combo["close"] && fixedAge >= nextTrail)
            {
                nextTrail = fixedAge + trailInterval;
                if (SasukeAssets.fireBlastEffect)
                {
                    EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                        new EffectData { origin = Ball(fixedAge), scale = ballSize }, false);
                }
            }
            while (bouncesDone <= n && fixedAge >= KizunaCombos.FireballBounce(combo, bouncesDone)) Bounce(bouncesDone++);
            while (segmentsBurnt < n && fixedAge >= KizunaCombos.FireballBounce(combo, segmentsBurnt) + combo["bounceGap"] * 0.5f) BurnSegment(segmentsBurnt++);
            if (Passed("close")) Close();
            // Fire ticks split the close-to-hit window evenly and land at the middle of each
            // slice. For example, with close = 2, hit = 3 and 4 ticks, they land at 2.125, 2.375,
            // 2.625 and 2.875.
            int ticks = Mathf.Max(1, Mathf.RoundToInt(combo["fireTicks"]));
            float interval = (combo["hit"] - combo["close"]) / ticks;
            while (ticksDone < ticks && fixedAge >= combo["close"] + interval * (ticksDone + 0.5f)) Burn(++ticksDone);
            if (Passed("chidori")) Light();
            if (Passed("dash")) Dash();
            if (Passed("hit")) Hit();
            // The character moves only between Dash and the hit time. At all other times Hold
            // keeps it in place.
            if (dashing && fixedAge < combo["hit"])
            {
                MoveToward(hitPoint, dashSpeed);
            }
            else
            {
                Hold();
            }
            Face(target - characterBody.footPosition);
        }
        private void Breathe()
        {
            Transform mouthChild = FindModelChild("MouthPoint");
            // If the model has no MouthPoint, a point 0.6 units above the body's core is used
            // instead.
            mouth = mouthChild ? mouthChild.position : characterBody.corePosition + Vector3.up * 0.6f;
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (SasukeAssets.mouthFireEffect) EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition,
                new Wave { amplitude = 1.2f, frequency = 20f }, 0.2f, 12f, true);
        }
        private void Bounce(int k)
        {
            Vector3 at = AtMirror(KizunaCombos.FireballMirror(combo, k));
            if (SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = at, scale = ballSize * 1.6f }, false);
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            // Effects and sound play at every bounce, but damage fires only on the authority and
            // only for indices below n. That leaves the extra final bounce as effects only.
            if (!isAuthority || k >= KizunaCombos.HakuMirrorCount(combo)) return;
            BlastAttack bounce = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary));
            bounce.position = at;
            bounce.radius = combo["bounceRadius"];
            // Damage scales with the body's damage stat multiplied by the combo's bounceDamage
            // value.
            bounce.baseDamage = damageStat * combo["bounceDamage"];
            bounce.baseForce = 300f;
            bounce.procCoefficient = 0.7f;
            SasukeDamage.MarkFire(bounce);
            bounce.Fire();
        }
        private void BurnSegment(int k)
        {
            // This uses the raw mirror positions without the offGlass offset. It drops ground fire
            // at 30% and 70% along the segment from mirror k to mirror k+1.
            if (!SasukeAssets.groundFireEffect) return;
            Vector3 a = KizunaCombos.HakuMirror(combo, target, forward, KizunaCombos.FireballMirror(combo, k));
            Vector3 b = KizunaCombos.HakuMirror(combo, target, forward, KizunaCombos.FireballMirror(combo, k + 1));
            for (int i = 0; i < 2; i++)
            {
                Vector3 p = Kizuna.Ground(Vector3.Lerp(a, b, 0.3f + 0.4f * i), 4f, 8f);
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData { origin = p, scale = ballSize * 1.6f }, false);
            }
        }
        private void Close()
        {
            int n = KizunaCombos.HakuMirrorCount(combo);
            for (int i = 0; i < n; i++)
            {
                if (SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = AtMirror(i), scale = 3f }, false);
            }
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
            Util.PlaySound(SasukeSounds.dragonRoar, gameObject);
            // The shake reaches three times the combo radius around the target.
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 2.5f, frequency = 14f }, 0.6f, combo.radius * 3f, true);
        }
        private void Burn(int index)
        {
            // Each tick is an authority-only burning blast, centred one unit above the target,
            // with the mirrorRadius radius and no knockback.
            if (!isAuthority) return;
            BlastAttack glow = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary));
            glow.position = target + Vector3.up;
            glow.radius = combo["mirrorRadius"];
            glow.baseDamage = damageStat * combo["fireDamage"];
            glow.baseForce = 0f;
            glow.procCoefficient = 0.5f;
            SasukeDamage.MarkFire(glow);
            glow.Fire();
        }
        private void Light()
        {
            // The start animation is stretched over the gap between the chidori and dash times.
            PlayCrossfade("FullBody, Override", "ChidoriStart", "Roll.playbackRate",
                combo["dash"] - combo["chidori"], 0.05f);
            SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
        }
        private void Dash()
        {
            dashing = true;
            PlayCrossfade("FullBody, Override", "ChidoriDash", 0.05f);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.Chidori);
        }
        private void Hit()
        {
            // Clearing dashing here makes FixedUpdate fall back to Hold from this tick on.
            dashing = false;
            PlayCrossfade("FullBody, Override", "ChidoriEnd", "Roll.playbackRate", 0.7f, 0.04f);
            SasukeCast light = GetComponent<SasukeCast>();
            if (light) light.Clear();
            if (isAuthority)
            {
                DamageTypeCombo comboDamage = SasukeDamage.Burning(DamageTypeCombo.GenericSpecial);
                comboDamage.damageType |= DamageType.Stun1s;
                BlastAttack blast = FinalBlast(comboDamage);
                blast.baseForce = 1200f;
                KizunaMarks.Mark(blast, KizunaMarks.longStun);
                SasukeDamage.MarkFire(blast);
                blast.Fire();
            }
            Vector3 center = target + Vector3.up * 1.2f;
            if (SasukeAssets.chidoriBurstEffect) EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = center, scale = combo.radius * 0.45f }, false);
            if (SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = center, scale = combo.radius * 0.4f }, false);
            for (int i = 0; i < 7; i++)
            {
                // Seven bolts are spaced 360/7 degrees apart, starting 20 degrees off forward.
                // Each runs from the burst centre to a grounded point at 0.8 of the combo radius.
                Vector3 dir = Quaternion.AngleAxis(20f + 360f * i / 7f, Vector3.up) * forward;
                LightningBolt.Create(center, Kizuna.Ground(target + dir * combo.radius * 0.8f, 3f, 6f) + Vector3.up * 0.2f, 0.3f, 0.3f, false);
            }
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 4.5f, frequency = 28f }, 0.5f, combo.radius * 4f, true);
        }
        public override void OnExit()
        {
            // The Chidori is cleared again here, so it does not stay lit if the state ends before
            // Hit.
            SasukeCast light = GetComponent<SasukeCast>();
            if (light) light.Clear();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
