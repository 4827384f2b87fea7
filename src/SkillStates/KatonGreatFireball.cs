/*
 * Sets up the held Great Fireball by filling in the fire-breath base fields, then adds a roar and
 * a heavier, wider shake on top of the base shake when the flame leaves.
 */
using RoR2;
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// The Great Fireball Jutsu: the larger throw, with a roar and a heavier shake as the
    /// fire leaves.
    /// </summary>
    public class KatonGreatFireball : FireBreath
    {
        public override void OnEnter()
        {
            duration = 0.7f / attackSpeedStat;
            fireShare = 0.28f;
            animation = "KatonDragon";
            sound = SasukeSounds.fireBreath;
            projectile = SasukeAssets.greatFireballProjectile;
            damageCoefficient = 8f;
            force = 0f;
            // The base entry reads these fields, so it must come after the assignments. At attack
            // speed 1, the flame leaves at 0.7 × 0.28 = 0.196 s.
            base.OnEnter();
            StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 1f, true);
        }

        protected override void OnFire()
        {
            Util.PlaySound(SasukeSounds.dragonRoar, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave
            {
                amplitude = 2f,
                frequency = 18f,
                cycleOffset = 0f
            }, 0.35f, 20f, true);
        }
    }
}
