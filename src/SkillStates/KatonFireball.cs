/*
 * Sets up the quick-tap fireball by filling in the fields the fire-breath base state reads, before
 * that base starts the pose.
 */
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>The short throw: a small Katon fireball.</summary>
    public class KatonFireball : FireBreath
    {
        public override void OnEnter()
        {
            // At attack speed 2, the duration is 0.25 s, so the flame leaves at 0.25 × 0.25 =
            // 0.0625 s.
            duration = 0.5f / attackSpeedStat;
            fireShare = 0.25f;
            animation = "KatonFireball";
            sound = SasukeSounds.fireBreath;
            projectile = SasukeAssets.fireballProjectile;
            damageCoefficient = 5f;
            force = 1500f;
            base.OnEnter();
            StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 0.5f, true);
        }
    }
}
