/*
 * Reserves modded damage types with R2API's DamageAPI, and provides helpers that tag attacks with
 * them and that test an incoming DamageInfo for them. Tags go on blast, bullet and overlap
 * attacks, or on a projectile's ProjectileDamage. Burning instead sets the base-game IgniteOnHit
 * flag. Init must run before any Mark or Is call, because until then every field holds its default
 * value.
 */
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

        public static DamageAPI.ModdedDamageType eiso;

        /// <summary>
        /// Each call reserves a new, distinct type. Calling Init again would replace the fields, so
        /// tags added earlier would no longer match the Is checks.
        /// </summary>
        public static void Init()
        {
            fire = DamageAPI.ReserveDamageType();
            current = DamageAPI.ReserveDamageType();
            kizunaCurrent = DamageAPI.ReserveDamageType();
            heatBolt = DamageAPI.ReserveDamageType();
            eiso = DamageAPI.ReserveDamageType();
        }

        public static void MarkEiso(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, eiso);
        }

        public static void MarkEiso(BulletAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, eiso);
        }

        /// <summary>
        /// A null DamageInfo returns false instead of throwing. Every Is method here uses the same
        /// guard.
        /// </summary>
        public static bool IsEiso(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, eiso);
        }

        public static bool IsHeatBolt(DamageInfo damageInfo)
        {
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
        /// The combo is a value parameter, so the change only reaches the caller through the return
        /// value. For example, Burning(GenericSecondary) keeps GenericSecondary and adds
        /// IgniteOnHit.
        /// </summary>
        public static DamageTypeCombo Burning(DamageTypeCombo type)
        {
            type.damageType |= DamageType.IgniteOnHit;
            return type;
        }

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

        public static void MarkCurrent(BulletAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, current);
        }

        /// <summary>
        /// Tags the component's combo by reference, so the change is stored on the ProjectileDamage
        /// itself. A null projectile, or one without ProjectileDamage, is left unchanged. Any later
        /// assignment to damageType replaces the combo and drops the tag.
        /// </summary>
        public static void Mark(GameObject projectile, DamageAPI.ModdedDamageType type)
        {
            ProjectileDamage damage = projectile ? projectile.GetComponent<ProjectileDamage>() : null;
            if (damage) DamageAPI.AddModdedDamageType(ref damage.damageType, type);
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
