/*
 * Seal Ato drops to a point in the river, charges Chidori, and sends three lightning pulses
 * through the water. He descends for 0.9 s. From then on, a warning comes every 1.7 s and each
 * pulse follows its warning by 1.2 s. When End has passed since landing, the authority returns him
 * to the main state. The Chidori effect is attached to his ChidoriPoint and removed in OnExit,
 * however the state ends.
 */
using System;
using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // He lands in the water, charges Chidori, and sends three pulses through the river:
    // anyone standing in it within reach is struck, each pulse after its own warning.
    public class BossRiver : BossState
    {
        private UnityEngine.Vector3 from;
        private UnityEngine.Vector3 low;
        private UnityEngine.Vector3 water;

        private bool down;
        private float downAt;
        private GameObject chidori;

        /// <summary>
        /// Just over five seconds. It serves as the finisher animation's length, the arena
        /// tremble's length and the time after landing when the attack ends.
        /// </summary>
        private float End
        {
            get
            {
                return 5.0000005f;
            }
        }

        /// <summary>
        /// Counts of warnings and pulses already fired, capped at three each. The while loops catch
        /// up if frames skip.
        /// </summary>
        private int warned;

        private int pulsed;

        public override void OnEnter()
        {
            base.OnEnter();
            from = base.characterBody.footPosition;
            KizunaMod.KizunaArena arena = KizunaMod.KizunaArena.current;
            CharacterBody target = TargetBody;
            // He aims at the target's ground only when that target is in the river. Otherwise he
            // picks the ground under himself.
            Vector3 spot = (!target || !BossStrike.InRiver(target)) ? BossVfx.Ground(from, 2f, 200f) : GroundUnder(target);
            if (arena != null)
            {
                // The spot is never lower than the arena's river level.
                spot.y = Mathf.Max(spot.y, arena.riverY);
            }
            water = spot;
            Vector3 away = BossStrike.Flat(from - spot);
            away = (away.sqrMagnitude > 1f) ? away.normalized : Vector3.forward;
            // He hovers 0.6 metres up and 4 metres back toward where he came from.
            low = spot + Vector3.up * 0.6f + away * 4f;
            Face(spot);
            Play("SealAirChidoriStart", 0.9f, 0.06f, "BufferEmpty");
            Say(SasukeVoiceLines.FormFinisher, true);
            Transform tip = Child("ChidoriPoint");
            if (CursedSealContent.chidoriPrefab && tip)
            {
                // Parented to the tip so it follows his hand, and scaled to twice its size.
                chidori = UnityEngine.Object.Instantiate(CursedSealContent.chidoriPrefab, tip);
                chidori.transform.localPosition = UnityEngine.Vector3.zero;
                chidori.transform.localScale = UnityEngine.Vector3.one * 2f;
            }
            Util.PlaySound(CursedSealSounds.chidoriGather, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!down)
            {
                // He descends over 0.9 s.
                PlaceFeet(Ease(from, low, fixedAge / 0.9f));
                if (fixedAge >= 0.9f)
                {
                    down = true;
                    downAt = fixedAge;
                    Play("SealChidoriEnd", End, 0.04f, "BufferEmpty");
                    Util.PlaySound(CursedSealSounds.chidoriBurst, gameObject);
                    KizunaMod.KizunaArena arena = KizunaMod.KizunaArena.current;
                    if (arena == null)
                    {
                        return;
                    }
                    arena.Tremble(End);
                }
                return;
            }
            Hold();
            float age = fixedAge - downAt;
            // Warnings come at 0, 1.7 and 3.4 s after landing. Pulses come at 1.2, 2.9 and 4.6 s,
            // and the attack ends at 5.0 s.
            while (warned < 3 && age >= warned * 1.7f)
            {
                if (NetworkServer.active)
                {
                    BossStrike.Crackle(water, 0f, 45f, 1.2f);
                }
                warned++;
            }
            while (pulsed < 3 && age >= 1.2f + pulsed * 1.7f)
            {
                Pulse();
                pulsed++;
            }
            if (isAuthority && age >= End)
            {
                // Unlike the other attacks, this one goes straight to the main state with no
                // BossRest.
                outer.SetNextStateToMain();
            }
        }

        private void Pulse()
        {
            Util.PlaySound(SasukeSounds.bladeLightningHit, gameObject);
            if (!NetworkServer.active)
            {
                return;
            }
            Vector3 center = water;
            // Only bodies in the river within 45 metres horizontally, plus their own radius, take
            // the stunning hit, with coefficient 2.
            BossStrike.Hit(characterBody, (CharacterBody body) => BossStrike.InRiver(body) && BossStrike.Flat(body.footPosition - center).magnitude < 45f + body.radius, 2f, null, BossStrike.Stunning(RoR2.DamageTypeCombo.Generic), 1f, null, SasukeAssets.hitSparkEffect);
            // Six bolts run from his core to random points within the 45 metre reach.
            for (int i = 0; i < 6; i++)
            {
                Vector2 drift = UnityEngine.Random.insideUnitCircle * 45f;
                BossVfx.Bolt(BossVfx.Ground(center + new UnityEngine.Vector3(drift.x, 0f, drift.y), 6f, 20f), characterBody.corePosition, 1.5f);
            }
            foreach (CharacterBody foe in Foes())
            {
                if (BossStrike.InRiver(foe))
                {
                    // Each foe standing in the river also gets a short bolt rising five metres
                    // from its feet.
                    BossVfx.Bolt(foe.footPosition, foe.footPosition + UnityEngine.Vector3.up * 5f, 1.2f);
                }
            }
            if (SasukeAssets.boltSound)
            {
                EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, center, true);
            }
        }

        public override void OnExit()
        {
            if (chidori)
            {
                UnityEngine.Object.Destroy(chidori);
            }
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
