/*
 * a leap-and-plunge attack with timed phases. Before the plunge, FixedUpdate arcs the feet over
 * center for 0.7 s, switches to the fall animation halfway, and calls Plunge at the end of the
 * arc. After that, all timing uses since, measured from plungeAt. There are three warnings every
 * 1.4 s from 0 and three pulses every 1.4 s from 1.2. Both use Bands with the same index, so each
 * warning crackles exactly the bands its pulse hits 1.2 s later. If Plunge found a foe in the
 * river, Electrify runs every 0.5 s on the server until End. The authority leaves at End.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // the boss leaps up and plunges its charged blade into the ground. after it lands, rings
    // of lightning pulse outward a few times. if a foe is standing in the river when the blade
    // goes down, the river carries a periodic current and the arena trembles until the end.
    public class BossNagashi : BossState
    {
        private Vector3 center;
        private bool plunged;
        private bool river;
        /// <summary>
        /// fixedAge at the plunge; all later timings are measured from it.
        /// </summary>
        private float plungeAt;
        /// <summary>
        /// warned and pulsed count what has already fired. Because they persist, a long frame lets
        /// the loops catch up on several due events in one tick.
        /// </summary>
        private int warned;
        private int pulsed;
        /// <summary>
        /// measured from plungeAt and starting at 0, so the first current comes on the first tick
        /// after the plunge.
        /// </summary>
        private float nextRiver;
        private bool falling;

        /// <summary>
        /// phase length after the plunge in seconds. It is also the tremble duration and the
        /// cut-off for the river current.
        /// </summary>
        private float End => 4.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            center = BossVfx.Ground(base.characterBody.footPosition, 2f, 10f);
            Play("DiveStart", 0.385f, 0.05f, "BufferEmpty");
            Say(SasukeVoiceLines.ChidoriBlade, true);
            Util.PlaySound(SasukeSounds.bladeCrackle, base.gameObject);
            BladeCurrent.Keep(base.gameObject, 4.7f);
            if (base.isAuthority && base.characterMotor)
            {
                base.characterMotor.Motor.ForceUnground(0.2f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!plunged)
            {
                // the arc takes 0.35 × 2 = 0.7 s.
                float progress = Mathf.Clamp01(base.fixedAge / (0.35f * 2f));
                // 24 × p × (1 − p) is 0 at both ends and peaks at 6 units when p is 0.5.
                PlaceFeet(center + Vector3.up * (24f * progress * (1f - progress)));
                if (!falling && progress >= 0.5f)
                {
                    falling = true;
                    Play("DiveFall", 0.3f, 0.06f, "BufferEmpty");
                }
                if (progress >= 1f)
                {
                    Plunge();
                }
                return;
            }
            Hold();
            float since = base.fixedAge - plungeAt;
            // fires each due warning in order and stops at the first one not yet due. Warning k is
            // due at k × 1.4 s.
            for (int count = 3; warned < count; warned++)
            {
                if (!(since >= warned * 1.4f))
                {
                    break;
                }
                Warn(warned);
            }
            // pulse k is due at 1.2 + k × 1.4 s, giving 1.2, 2.6 and 4.0, all before End at 4.5.
            for (int count = 3; pulsed < count; pulsed++)
            {
                if (!(since >= 1.2f + pulsed * 1.4f))
                {
                    break;
                }
                Pulse(pulsed);
            }
            // the since < End check stops any current firing on the tick the state ends.
            if (river && NetworkServer.active && since >= nextRiver && since < End)
            {
                nextRiver = since + 0.5f;
                Electrify();
            }
            if (base.isAuthority && since >= End)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Plunge()
        {
            plunged = true;
            plungeAt = base.fixedAge;
            PlaceFeet(center);
            Play("DiveLand", 1.1f, 0.04f, "BufferEmpty");
            Util.PlaySound(SasukeSounds.chidoriBlast, base.gameObject);
            // the river is checked only once, at the plunge, so foes who step into the river later
            // don't start the current. This check and Tremble run before the server guard below.
            foreach (CharacterBody item in Foes())
            {
                if (BossStrike.InRiver(item))
                {
                    river = true;
                    break;
                }
            }
            if (river)
            {
                KizunaArena.current?.Tremble(End);
            }
            if (!NetworkServer.active)
            {
                return;
            }
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData
                {
                    origin = center,
                    scale = 3f
                }, transmit: true);
            }
            BossStrike.Shake(center, 2f, 0.4f, 60f);
        }

        // alternating rings: bands 0 and 2 on even pulses, band 1 on odd ones.
        private static IEnumerable<int> Bands(int pulse)
        {
            if (pulse % 2 == 0)
            {
                yield return 0;
                yield return 2;
            }
            else
            {
                yield return 1;
            }
        }

        private void Warn(int pulse)
        {
            if (!NetworkServer.active)
            {
                return;
            }
            foreach (int band in Bands(pulse))
            {
                // band b spans nagashiRings[b] to nagashiRings[b + 1], so the table needs at least
                // four entries for band 2.
                BossStrike.Crackle(center, SasukeBossValues.nagashiRings[band], SasukeBossValues.nagashiRings[band + 1], 1.2f);
            }
        }

        private void Pulse(int pulse)
        {
            Util.PlaySound(SasukeSounds.bladeLightningHit, base.gameObject);
            if (!NetworkServer.active)
            {
                return;
            }
            foreach (int band in Bands(pulse))
            {
                float inner = SasukeBossValues.nagashiRings[band];
                float outer = SasukeBossValues.nagashiRings[band + 1];
                BossStrike.Hit(base.characterBody, delegate (CharacterBody body)
                {
                    Vector3 offset = body.footPosition - center;
                    float y = offset.y;
                    float distance = BossStrike.Flat(offset).magnitude;
                    // the test accepts a vertical window of −4 to 5 and widens the ring by the
                    // foe's radius on both sides. No hit set is passed, so each pulse can strike a
                    // foe it covers.
                    return y > -4f && y < 5f && distance >= inner - body.radius && distance <= outer + body.radius;
                }, 3f, null, BossStrike.Stunning(DamageTypeCombo.Generic), 1f, null, SasukeAssets.hitSparkEffect);
                for (int i = 0; i < 3; i++)
                {
                    // three bolts per band sit 120° apart, rotated 47° per pulse and 90° per band,
                    // so successive pulses and bands don't reuse the same spots.
                    float angle = (pulse * 47f + band * 90f + i * 120f) * Mathf.Deg2Rad;
                    float mid = Mathf.Lerp(inner, outer, 0.5f);
                    BossVfx.Bolt(BossVfx.Ground(center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * mid, 3f, 25f), center + Vector3.up * 2f, 1.6f);
                }
            }
            if (SasukeAssets.boltSound)
            {
                EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, center, transmit: true);
            }
        }

        private void Electrify()
        {
            KizunaArena kizunaArena = KizunaArena.current;
            Vector3 from = ((object)kizunaArena != null) ? kizunaArena.center : center;
            // hits foes in the river within 70 flat units of the arena center, or of the plunge
            // point when there is no arena. With no hit set, each call every 0.5 s can strike
            // again.
            BossStrike.Hit(base.characterBody, (CharacterBody body) => BossStrike.InRiver(body) && BossStrike.Flat(body.footPosition - from).magnitude < 70f, 1.5f, null, DamageTypeCombo.Generic, 0.3f, null, SasukeAssets.hitSparkEffect);
            foreach (CharacterBody item in Foes())
            {
                if (BossStrike.InRiver(item))
                {
                    // these bolts run only on the server because FixedUpdate calls Electrify only
                    // there.
                    BossVfx.Bolt(item.footPosition, item.footPosition + Vector3.up * 6f + UnityEngine.Random.insideUnitSphere * 3f, 1.2f);
                }
            }
        }

        public override void OnExit()
        {
            Release(0.25f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
