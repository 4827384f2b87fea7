// Stand-in for the KizunaMod framework's KizunaMarks: damage tags for combo blasts, not the real framework.
// longStunDuration the tests read too, to time a long stun.
using EntityStates;
using R2API;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>Tags on combo attacks that Kizuna's damage handling acts on.</summary>
    public static partial class KizunaMarks
    {
        /// <summary>Victims of an attack with this tag stay stunned longer.</summary>
        public static DamageAPI.ModdedDamageType longStun = DamageAPI.ReserveDamageType();

        /// <summary>How long a stun that a longStun hit began lasts: 3 s, the stand-in's choice (a plain stun is 1 s).</summary>
        public const float longStunDuration = 3f;

        static KizunaMarks()
        {
            GlobalEventManager.onServerDamageDealt += Lengthen;
        }

        public static void Mark(BlastAttack attack, DamageAPI.ModdedDamageType type)
        {
            attack.AddModdedDamageType(type);
        }

        // A tagged hit that stunned its victim (the stun running or about to start) makes the stun long.
        private static void Lengthen(DamageReport report)
        {
            if (report.damageInfo == null || !report.damageInfo.HasModdedDamageType(longStun) || !report.victim)
            {
                return;
            }
            SetStateOnHurt onHurt = report.victim.GetComponent<SetStateOnHurt>();
            EntityStateMachine machine = onHurt ? onHurt.targetStateMachine : null;
            if (machine && (machine.nextState ?? machine.state) is StunState stun)
            {
                stun.stunDuration = Mathf.Max(stun.stunDuration, longStunDuration);
            }
        }
    }
}
