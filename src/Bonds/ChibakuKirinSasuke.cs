/*
 * Runs a timed lightning combo step. On entry it calls Appear at a spot framed from standSide and
 * a negated standDistance, then fixes two anchors: a core above the target and a cloud point
 * higher still. Each physics tick it holds and faces forward, then checks the combo's named
 * timeline keys in order. The kirin key starts the cast visuals and records whether heat is
 * present. Bolt times stream small blasts into the core, the strike key plays the large flash, and
 * the burst key lands the final stunning blast with a ring of ground bolts. Damage runs only on
 * the authority; effects and sounds run on every instance.
 */
using KizunaMod;
using R2API;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Boss;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    public class ChibakuKirinSasuke : KizunaPart, IChidoriState
    {
        private const int ringBolts = 8;
        private const float boltRadius = 9f;
        /// <summary>
        /// Computed once in OnEnter and never moved, so bolts and the strike stay where the target
        /// was at entry, while Ground uses the current target.
        /// </summary>
        private Vector3 core;
        private Vector3 clouds;
        private int bolts;
        /// <summary>
        /// Set in Kirin and read in Ground; stays false if the kirin key never passed.
        /// </summary>
        private bool heated;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            var locus = Appear(Frame(combo["standSide"], -combo["standDistance"], 0f));
            if (SasukeAssets.chidoriBurstEffect) EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = locus + Vector3.up, scale = 0.7f }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            core = target + Vector3.up * combo["coreHeight"];
            // Clouds sit at the larger of coreHeight + 14 and 2.2 × radius; for example,
            // coreHeight 3 and radius 10 give max(17, 22) = 22 above the target.
            clouds = target + Vector3.up * Mathf.Max(combo["coreHeight"] + 14f, 1.1f * combo.radius * 2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();
            Face(forward);
            if (Passed("kirin")) Kirin();
            // Bolt n fires at bolts + n × boltInterval, and the while loop catches up on lagging
            // frames: with start 0.5 and interval 0.1, a tick at 0.65 following one at 0.48 fires
            // indices 0 and 1 together. The count is rounded from the combo's float value.
            int total = Mathf.RoundToInt(combo["boltCount"]);
            while (bolts < total && fixedAge >= combo["bolts"] + bolts * combo["boltInterval"]) Bolt(bolts++);
            if (Passed("strike")) Strike();
            if (Passed("burst")) Ground();
        }

        private void Kirin()
        {
            // Read at the kirin key rather than at entry, so heat gained during the lead-in still
            // upgrades the burst.
            heated = Heat.Known(characterBody) > 0;
            PlayAnimation("Gesture, Override", "KirinCast", "ThrowBomb.playbackRate", 0.9f);
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            Util.PlaySound(SasukeSounds.kirinRoar, gameObject);
            float dragonDuration = combo["strike"] - combo["kirin"];
            if (SasukeAssets.kirinCloudEffect) EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect, new EffectData { origin = clouds, scale = combo.radius, genericFloat = dragonDuration + 0.6f }, false);
            if (SasukeAssets.kirinDragonEffect) EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect, new EffectData { origin = core, start = clouds, scale = combo.radius, genericFloat = dragonDuration }, false);
            SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
        }

        private void Bolt(int index)
        {
            // Tops lie on a circle of 0.35 × radius around the cloud point, turned 137 degrees per
            // index (0, 137, 274, then 411 which wraps to 51), so successive bolts scatter instead
            // of stacking; the end point jitters within 2 units of the core.
            Vector3 top = clouds + Quaternion.Euler(0f, 137f * index, 0f) * forward * (combo.radius * 0.35f);
            Vector3 point = core + UnityEngine.Random.insideUnitSphere * 2f;
            SkyBolt.Spawn(top, point, 0.5f, 0.8f, 0.3f, 1.2f, SkyBolts.boltColor);
            if (SasukeAssets.boltImpactEffect) EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData { origin = point, start = top, scale = 2.5f }, false);
            if (SasukeAssets.boltSound) EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, point, false);
            // The effects above run on every instance; only the authority builds and fires the
            // damage blast, which is centred on the core rather than on the jittered end point.
            if (!isAuthority) return;
            BlastAttack attack = FinalBlast(DamageTypeCombo.GenericSpecial);
            attack.position = core;
            attack.radius = boltRadius;
            attack.baseDamage = damageStat * combo["boltDamage"];
            attack.baseForce = 0f;
            attack.procCoefficient = 0.7f;
            attack.Fire();
        }

        private void Strike()
        {
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            var cast = GetComponent<SasukeCast>();
            if (cast) cast.Clear();
            if (SasukeAssets.kirinStrikeEffect) EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect, new EffectData { origin = core, start = clouds, scale = combo.radius * 0.8f }, false);
            if (SasukeAssets.kirinStrikeSound) EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, core, false);
            ShakeEmitter.CreateSimpleShakeEmitter(core, new Wave { amplitude = 4f, frequency = 30f, cycleOffset = 0f }, 0.4f, combo.radius * 5f, true);
        }

        private void Ground()
        {
            if (isAuthority)
            {
                var damage = DamageTypeCombo.GenericSpecial;
                damage.damageType |= DamageType.Stun1s;
                // When heated, the damage type gains burning, base damage rises by half after
                // FinalBlast returns (for example 4 becomes 6), and the blast is marked as fire.
                if (heated) damage = SasukeDamage.Burning(damage);
                var attack = FinalBlast(damage);
                if (heated)
                {
                    attack.baseDamage *= 1.5f;
                    SasukeDamage.MarkFire(attack);
                }
                attack.baseForce = 1000f;
                KizunaMarks.Mark(attack, KizunaMarks.longStun);
                // Crit is read before Fire so the storm that follows uses the same crit result as
                // the blast.
                bool crit = attack.crit;
                attack.Fire();
                if (heated) KirinStorm.Begin(gameObject, GetTeam(), target, clouds.y, combo.radius, 2f * damageStat, crit);
            }
            for (int i = 0; i < ringBolts; i++)
            {
                Vector3 offset = Quaternion.Euler(0f, i * 360f / ringBolts, 0f) * forward * (combo.radius * 0.6f);
                Vector3 spot = Kizuna.Ground(target + offset, 3f, 6f);
                SkyBolt.Spawn(core + offset * 0.2f, spot, 0.45f, 0.7f, 0.35f, 1f, SkyBolts.boltColor);
                if (SasukeAssets.boltImpactEffect) EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData { origin = spot, start = core + offset * 0.2f, scale = 2f }, false);
            }
            if (SasukeAssets.kirinStrikeSound) EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, target, false);
            if (heated && SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.4f }, false);
        }

        public override void OnExit()
        {
            var cast = GetComponent<SasukeCast>();
            if (cast) cast.Clear();
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
