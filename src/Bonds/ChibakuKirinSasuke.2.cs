using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds {
  /// <summary>The bond finale: the cloud forms overhead, Kirin crashes down through it, bolts rain on the target,<br/>
  /// and the ground burst strikes everything under the cloud with a ring of lightning.</summary>
  public class ChibakuKirinSasuke : KizunaPart, IChidoriState {
    const int ringBolts = 8;
    const float boltRadius = 9f;
    Vector3 core, clouds;
    int bolts;
    bool heated;

    public override void OnEnter() {
      base.OnEnter();
      if (combo == null) return;
      Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f); // approach trail
      Vector3 position = Appear(Frame(combo["standSide"], -combo["standDistance"], 0f)); // step in beside the target
      if (SasukeAssets.chidoriBurstEffect)
        EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = position + Vector3.up, scale = 0.7f }, false);
      Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
      core = target + Vector3.up * combo["coreHeight"];
      // Cap height is the larger of 14 m above the core or 2.2 times the radius, so wide combos
      // get a higher cloud.
      clouds = target + Vector3.up * Mathf.Max(combo["coreHeight"] + 14f, 1.1f * combo.radius * 2f); // the cloud cap overhead
    }

    public override void FixedUpdate() {
      base.FixedUpdate();
      if (combo == null) return;
      Hold();
      Face(forward);
      if (Passed("kirin")) Kirin();
      int wanted = Mathf.RoundToInt(combo["boltCount"]);
      while (bolts < wanted && fixedAge >= combo["bolts"] + bolts * combo["boltInterval"]) Bolt(bolts++);
      if (Passed("strike")) Strike();
      if (Passed("burst")) Ground();
    }

    /// <summary>Casting pose, sounds, the cloud cap and the descending dragon, and the chidori light in the hand.</summary>
    void Kirin() {
      // Heat is sampled at Kirin so Ground uses the same value; if Ground runs without Kirin,
      // heated stays false.
      heated = Heat.Known(characterBody) > 0; // read once; a heated caster's burst lands burning
      PlayAnimation("Gesture, Override", "KirinCast", "ThrowBomb.playbackRate", 0.9f, 0f);
      Util.PlaySound(SasukeSounds.kirinCast, gameObject);
      Util.PlaySound("Play_magmaWorm_spawn_VO", gameObject);
      float remaining = combo["strike"] - combo["kirin"]; // the dragon ends on the strike, the cloud lingers 0.6s longer
      if (SasukeAssets.kirinCloudEffect)
        EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect, new EffectData { origin = clouds, scale = combo.radius, genericFloat = remaining + 0.6f }, false);
      if (SasukeAssets.kirinDragonEffect)
        EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect, new EffectData { origin = core, start = clouds, scale = combo.radius, genericFloat = remaining }, false);
      SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
    }

    /// <summary>One bolt of the rain: falls from the cap onto the core and, on the authority, blasts the core area.</summary>
    void Bolt(int index) {
      // 137° steps spread successive bolts around the cap without lining up.
      Vector3 origin = clouds + Quaternion.Euler(0f, 137f * index, 0f) * forward * (combo.radius * 0.35f); // golden-angle offsets inside the cap
      Vector3 impact = core + Random.insideUnitSphere * 2f; // scattered around the core
      SkyBolt.Spawn(origin, impact, 0.5f, 0.8f, 0.3f, 1.2f, SkyBolts.boltColor);
      if (SasukeAssets.boltImpactEffect)
        EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData { origin = impact, start = origin, scale = 2.5f }, false);
      if (SasukeAssets.boltSound) EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, impact, false);
      // Visuals play on every client; only the authority deals damage, so each bolt hits once.
      if (!isAuthority) return;
      BlastAttack attack = FinalBlast(DamageTypeCombo.GenericSpecial);
      attack.position = core;
      attack.radius = boltRadius;
      // Each bolt blasts the core with zero force, so the rain does not shove the target off its
      // mark.
      attack.baseDamage = damageStat * combo["boltDamage"];
      attack.baseForce = 0f;
      attack.procCoefficient = 0.7f;
      attack.Fire();
    }

    /// <summary>STRIKE: the hand light clears, Kirin's strike effect and sound play at the core, and the screen shakes.</summary>
    void Strike() {
      PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
      SasukeCast cast = GetComponent<SasukeCast>();
      if (cast) cast.Clear();
      if (SasukeAssets.kirinStrikeEffect)
        EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect, new EffectData { origin = core, start = clouds, scale = combo.radius * 0.8f }, false);
      if (SasukeAssets.kirinStrikeSound) EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, core, false);
      RoR2.ShakeEmitter.CreateSimpleShakeEmitter(core, new Wave { amplitude = 4f, frequency = 30f, cycleOffset = 0f }, 0.4f, combo.radius * 5f, true);
    }

    /// <summary>BURST: a stunning ground blast on the target with a long-stun mark; heated casters hit 1.5x harder with fire<br/>
    /// and start the storm. A ring of bolts strikes the ground around the target.</summary>
    void Ground() {
      if (isAuthority) {
        DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
        damage.damageType |= DamageType.Stun1s;
        if (heated) damage = SasukeDamage.Burning(damage);
        BlastAttack attack = FinalBlast(damage);
        if (heated) {
          attack.baseDamage *= 1.5f;
          SasukeDamage.MarkFire(attack);
        }
        attack.baseForce = 1000f;
        KizunaMarks.Mark(attack, KizunaMarks.longStun);
        // Crit is taken before firing so the storm uses the blast's result.
        bool crit = attack.crit; // one crit roll shared with the storm
        attack.Fire();
        // The storm starts only for a heated caster, at the cloud height.
        if (heated) KirinStorm.Begin(gameObject, GetTeam(), target, clouds.y, combo.radius, 2f * damageStat, crit);
      }
      for (int i = 0; i < ringBolts; i++) {
        Vector3 ring = Quaternion.Euler(0f, i * 360f / ringBolts, 0f) * forward * (combo.radius * 0.6f);
        // Each ring point is projected to the ground so the bolts land on terrain, not in the air.
        Vector3 impact = Kizuna.Ground(target + ring, 3f, 6f);
        SkyBolt.Spawn(core + ring * 0.2f, impact, 0.45f, 0.7f, 0.35f, 1f, SkyBolts.boltColor);
        if (SasukeAssets.boltImpactEffect)
          EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData { origin = impact, start = core + ring * 0.2f, scale = 2f }, false);
      }
      if (SasukeAssets.kirinStrikeSound) EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, target, false); // thunder
      if (heated && SasukeAssets.fireBlastEffect)
        EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.4f }, false); // fire burst at the landing
    }

    public override void OnExit() {
      // Clearing the hand light again covers exits before the strike.
      SasukeCast cast = GetComponent<SasukeCast>();
      if (cast) cast.Clear();
      PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
      PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
      base.OnExit();
    }
  }
}
