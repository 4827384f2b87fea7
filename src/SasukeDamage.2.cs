/*
 * Reserves four modded damage types through R2API's DamageAPI, then provides helpers that tag
 * attacks and projectiles with them and test incoming DamageInfo for them. Init must run before
 * any tagging or testing, since each field holds its default value until it is reserved.
 */
using System.Runtime.CompilerServices;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeDamage
    {
        public static DamageAPI.ModdedDamageType fire;
        public static DamageAPI.ModdedDamageType current;
        public static DamageAPI.ModdedDamageType kizunaCurrent;
        public static DamageAPI.ModdedDamageType heatBolt;

        public static void Init()
        {
            fire = DamageAPI.ReserveDamageType();
            current = DamageAPI.ReserveDamageType();
            kizunaCurrent = DamageAPI.ReserveDamageType();
            heatBolt = DamageAPI.ReserveDamageType();
        }

        public static bool IsHeatBolt(DamageInfo damageInfo)
        {
            // A null DamageInfo counts as untagged; the other Is helpers follow the same rule.
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, heatBolt);
        }

        public static void MarkKizunaCurrent(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, kizunaCurrent);
        }

        public static bool IsKizunaCurrent(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, kizunaCurrent);
        }

        /// <summary>
        /// The struct is passed by value, so the caller's copy is left unchanged. Ignite is added
        /// on top, while the original flags are kept.
        /// </summary>
        public static DamageTypeCombo Burning(DamageTypeCombo type)
        {
            // For example, GenericSecondary goes in and comes back with IgniteOnHit set alongside
            // it.
            type.damageType |= DamageType.IgniteOnHit;
            return type;
        }

        /// <summary>
        /// Overloads for BlastAttack and OverlapAttack tag the attack object, so hits it deals
        /// carry the type.
        /// </summary>
        public static void MarkFire(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, fire);
        }

        public static void MarkFire(OverlapAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, fire);
        }

        public static void MarkCurrent(OverlapAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, current);
        }

        public static void MarkCurrent(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, current);
        }

        public static void Mark(GameObject projectile, DamageAPI.ModdedDamageType type)
        {
            // A null projectile, or one without ProjectileDamage, is skipped without error.
            ProjectileDamage damage = projectile ? projectile.GetComponent<ProjectileDamage>() : null;
            if (damage)
            {
                // Passed by ref so the tag lands in the component's own damageType field rather
                // than in a copy.
                DamageAPI.AddModdedDamageType(ref damage.damageType, type);
            }
        }

        public static bool IsFire(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, fire);
        }

        public static bool IsCurrent(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, current);
        }
    }
}
