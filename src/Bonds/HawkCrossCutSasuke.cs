/*
 * Plays a timed blink-and-cut combo that reads its timings from combo. On entry she appears away
 * from the target, facing -right. FixedUpdate then runs the flashA, cuts, sheathe, cross and burst
 * marks. Cut k is due at cuts + k·cutInterval, but only even k are run. Each Cut teleports her to
 * KizunaCombos.HawkCutEnd for that k and, on the authority, fires a blast. facing is shared state:
 * OnEnter, every Cut and ToEnd set it, and FixedUpdate reapplies it each frame. BladeNature.IsFire
 * chooses between burning and stun for both the cuts and the burst.
 */
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    // Hawk Cross-Cut Sasuke: she blinks through a chain of sword cuts around the target, reappears
    // on its far side, crosses two lightning slashes over it and ends in a stunning burst.
    // Fire blade: the cuts and the burst burn instead of only stunning.
    public class HawkCrossCutSasuke : KizunaPart
    {
        /// <summary>
        /// Also used as the length of the entry afterimage and the lifetime of the cross bolts.
        /// </summary>
        private const float cutClipDuration = 0.45f;  // the fastest strike clips
        private const float toEndBefore = 0.15f;    // she reaches the far side a touch before the sheathe
        private const int burstBolts = 9;           // lightning ringing the burst

        /// <summary>
        /// Indexed by k / 2, so successive cuts cycle through these four clips in order.
        /// </summary>
        private static readonly string[] cutClips =
            { "Kusanagi2", "Kusanagi3", "KusanagiFireCut", "ChidoriBladeThrust" };
        private static readonly Color rim = new Color(0.45f, 0.75f, 1f);
        private static readonly Color fill = new Color(0.05f, 0.1f, 0.2f, 0.35f);
        private static readonly Color lightning = new Color(0.55f, 0.8f, 1f);

        /// <summary>
        /// The direction she is turned to each frame; the last Cut or ToEnd decides it.
        /// </summary>
        private Vector3 facing;
        /// <summary>
        /// Starts at 0 and steps by 2, so only even cut indices are ever run.
        /// </summary>
        private int nextCut;
        /// <summary>
        /// Latch so that ToEnd runs once.
        /// </summary>
        private bool atEnd;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null)
            {
                return;
            }
            Afterimage.Spawn(gameObject, rim, fill, HawkCrossCutSasuke.cutClipDuration);
            Vector3 spot = Appear(Frame(-combo["backOffset"], -combo["startBefore"]));
            facing = -right;
            Face(facing);
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = spot + Vector3.up, scale = 0.7f }, false);
            }
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            // The short Land clip serves as her arrival pose.
            PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate",
                HawkCrossCutSasuke.cutClipDuration, 0.03f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null)
            {
                return;
            }
            Hold();
            Face(facing);
            if (Passed("flashA"))
            {
                Glint();
            }

            // Every other cut index, each at its own time.
            int cutTotal = Mathf.RoundToInt(combo["cutCount"]);
            // Example: cutCount 6, cuts 0.5 and cutInterval 0.1 give k = 0 at 0.5, k = 2 at 0.7
            // and k = 4 at 0.9, and the loop ends at k = 6. The while loop runs any cuts that fall
            // due in the same frame.
            while (nextCut < cutTotal && fixedAge >= combo["cuts"] + nextCut * combo["cutInterval"])
            {
                Cut(nextCut);
                nextCut += 2;
            }
            // Moves her to the far side 0.15 s before the sheathe mark.
            if (!atEnd && fixedAge >= combo["sheathe"] - HawkCrossCutSasuke.toEndBefore)
            {
                ToEnd();
            }
            if (Passed("sheathe"))
            {
                PlayCrossfade("FullBody, Override", "KusanagiSheathe", "Roll.playbackRate", 0.55f, 0.05f);
                Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            }
            if (Passed("cross"))
            {
                Cross();
            }
            if (Passed("burst"))
            {
                Burst();
            }
        }

        private void Glint()
        {
            Transform eyes = FindModelChild("EyePoint");
            GameObject flash = Kizuna.Shared("SasukeMangekyou.SharinganFlash");
            if (eyes && flash)
            {
                // The flash is parented to the eyes and destroyed after 1 s; nothing spawns if
                // either the eyes or the flash is missing.
                UnityEngine.Object.Destroy(
                    UnityEngine.Object.Instantiate(flash, eyes.position, eyes.rotation, eyes), 1f);
            }
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
        }

        private void Cut(int k)
        {
            // The start point is captured before Appear, so the bolt and the new facing span the
            // jump.
            Vector3 from = characterBody.footPosition;
            Vector3 spot = KizunaCombos.HawkCutEnd(combo, target, forward, k);
            Afterimage.Spawn(gameObject, rim, fill, 0.5f);
            Appear(spot);
            facing = Kizuna.Level(spot - from, forward);
            Face(facing);
            // k = 0, 2, 4 and 6 pick Kusanagi2, Kusanagi3, KusanagiFireCut and ChidoriBladeThrust,
            // and k = 8 wraps back to Kusanagi2.
            PlayCrossfade("FullBody, Override", HawkCrossCutSasuke.cutClips[(k / 2) % HawkCrossCutSasuke.cutClips.Length],
                "Roll.playbackRate", HawkCrossCutSasuke.cutClipDuration, 0.03f);
            Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            LightningBolt.Create(from + Vector3.up * 1.1f, spot + Vector3.up * 1.1f, 0.12f, 0.25f);

            if (isAuthority)
            {
                // A fire blade makes the cut burn instead of stun, and only then is the blast
                // marked as fire.
                bool fire = BladeNature.IsFire(gameObject);
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                if (fire)
                {
                    damage = SasukeDamage.Burning(damage);
                }
                else
                {
                    damage.damageType |= DamageType.Stun1s;
                }
                BlastAttack attack = FinalBlast(damage);
                // Cuts use their own reach and damage multiplier in place of the FinalBlast
                // values.
                attack.radius = combo["cutReach"];
                attack.baseDamage = damageStat * combo["cutDamage"];
                attack.baseForce = 300f;
                if (fire)
                {
                    SasukeDamage.MarkFire(attack);
                }
                attack.Fire();
            }
        }

        private void ToEnd()
        {
            atEnd = true;
            Afterimage.Spawn(gameObject, rim, fill, 0.4f);
            // Same placement call as OnEnter, using the endSide and endBefore values; she then
            // faces -forward.
            Appear(Frame(-combo["endSide"], -combo["endBefore"]));
            facing = -forward;
            Face(facing);
            PlayCrossfade("FullBody, Override", "Land", "Roll.playbackRate", 0.3f, 0.03f);
        }

        private void Cross()
        {
            // Two bolts cross in an X along the forward±right diagonals, each reaching 1.2 ×
            // cutRadius to either side of the target, 1 unit up.
            float reach = combo["cutRadius"] * 1.2f;
            foreach (Vector3 axis in new[] { (forward + right).normalized, (forward - right).normalized })
            {
                Vector3 a = target - axis * reach + Vector3.up;
                Vector3 b = target + axis * reach + Vector3.up;
                SkyBolt.Spawn(a, b, 0.45f, 0.5f, HawkCrossCutSasuke.cutClipDuration,
                    0.8f, HawkCrossCutSasuke.lightning);
                LightningBolt.Create(a, b, 0.2f, 0.4f);
            }
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
        }

        private void Burst()
        {
            // Read outside the authority check, because the fire blast effect further down needs
            // it on every instance.
            bool fire = BladeNature.IsFire(gameObject);
            if (isAuthority)
            {
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                // Unlike Cut, the burst keeps its stun and adds burning on top when the blade is
                // fire.
                damage.damageType |= DamageType.Stun1s;
                if (fire)
                {
                    damage = SasukeDamage.Burning(damage);
                }
                BlastAttack attack = FinalBlast(damage);
                attack.baseForce = 800f;
                KizunaMarks.Mark(attack, KizunaMarks.longStun);
                if (fire)
                {
                    SasukeDamage.MarkFire(attack);
                }
                else
                {
                    // Without fire the burst carries the current mark instead of the fire mark.
                    SasukeDamage.MarkKizunaCurrent(attack);
                }
                attack.Fire();
            }

            Vector3 center = target + Vector3.up;
            if (SasukeAssets.boltImpactEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect,
                    new EffectData { origin = target, start = target + Vector3.up * 30f, scale = 5f }, false);
            }
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = center, scale = combo.radius * 0.45f }, false);
            }
            if (fire && SasukeAssets.fireBlastEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                    new EffectData { origin = center, scale = combo.radius * 0.4f }, false);
            }

            // Lightning ringing out from the target to the ground around it
            float spin = Random.Range(0f, 360f);
            // Nine bolts spaced 40° apart, rotated as a group by a random spin. Each ends 75–100%
            // of the radius out, grounded and lifted 0.2.
            for (int i = 0; i < HawkCrossCutSasuke.burstBolts; i++)
            {
                Vector3 dir = Quaternion.AngleAxis(spin + 360f * i / HawkCrossCutSasuke.burstBolts, Vector3.up) * forward;
                Vector3 end = Kizuna.Ground(target + dir * combo.radius * Random.Range(0.75f, 1f), 3f, 6f)
                    + Vector3.up * 0.2f;
                LightningBolt.Create(center, end, 0.3f, 0.35f);
            }
            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 4f, frequency = 28f, cycleOffset = 0f }, 0.5f, combo.radius * 4f, true);
        }

        public override void OnExit()
        {
            // Clears the full-body override layer on the way out.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
