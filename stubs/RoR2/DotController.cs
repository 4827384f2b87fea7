// Stand-in for the game (RoR2)'s RoR2.DotController: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using DotIndex = RoR2.DotController.DotIndex;

namespace RoR2
{
    /// <summary>
    /// Damage over time, kept on the victim's object. Burn (and StrongerBurn) tick every 0.2 s for
    /// 0.1 × the attacker's damage × the multiplier, as DamageType.DoT hits whose dotIndex names
    /// the burn; the victim carries RoR2Content.Buffs.OnFire (DLC1Content.Buffs.StrongerBurn) while
    /// it burns. Inflicting again from the same attacker refreshes the longer duration.
    /// </summary>
    public partial class DotController : global::UnityEngine.MonoBehaviour
    {
        private const float interval = 0.2f;
        private const float damageCoefficient = 0.1f;

        private readonly List<DotStack> stacks = new List<DotStack>();
        private HealthComponent victim;
        private float tickTimer;

        private class DotStack
        {
            public GameObject attacker;
            public DotIndex dotIndex;
            public float timer;
            public float damage;
        }

        public static void InflictDot(ref InflictDotInfo inflictDotInfo)
        {
            GameObject victimObject = inflictDotInfo.victimObject;
            GameObject attackerObject = inflictDotInfo.attackerObject;
            if (!NetworkServer.active || !victimObject || !attackerObject || inflictDotInfo.dotIndex == DotIndex.None) return;
            HealthComponent health = victimObject.GetComponent<HealthComponent>();
            if (!health || !health.alive) return;
            DotController dots = victimObject.GetComponent<DotController>();
            // Here the controller is added to the victim itself. The game instead spawns a
            // separate networked DotController object that points at the victim.
            if (!dots) dots = victimObject.AddComponent<DotController>();
            dots.victim = health;
            dots.AddDot(attackerObject, inflictDotInfo.duration, inflictDotInfo.dotIndex, inflictDotInfo.damageMultiplier);
        }

        private void AddDot(GameObject attacker, float duration, DotIndex dotIndex, float damageMultiplier)
        {
            CharacterBody attackerBody = attacker.GetComponent<CharacterBody>();
            float damage = (attackerBody ? attackerBody.damage : 0f) * damageCoefficient * damageMultiplier;
            foreach (DotStack stack in stacks)
            {
                if (stack.attacker != attacker || stack.dotIndex != dotIndex) continue;
                stack.timer = Mathf.Max(stack.timer, duration);
                stack.damage = Mathf.Max(stack.damage, damage);
                return;
            }
            stacks.Add(new DotStack { attacker = attacker, dotIndex = dotIndex, timer = duration, damage = damage });
            ShowBuffs();
        }

        private void FixedUpdate()
        {
            if (!victim || !victim.alive)
            {
                stacks.Clear();
                ShowBuffs();
                Destroy(this);
                return;
            }
            float dt = Time.fixedDeltaTime;
            tickTimer += dt;
            bool tick = tickTimer >= interval;
            if (tick) tickTimer -= interval;
            foreach (DotStack stack in stacks.ToArray())
            {
                stack.timer -= dt;
                if (tick && stack.damage > 0f && victim.alive)
                {
                    victim.TakeDamage(new DamageInfo
                    {
                        attacker = stack.attacker,
                        inflictor = gameObject,
                        damage = stack.damage,
                        crit = false,
                        force = Vector3.zero,
                        position = victim.body ? victim.body.corePosition : transform.position,
                        procCoefficient = 0f,
                        damageColorIndex = DamageColorIndex.Item,
                        damageType = DamageType.DoT,
                        dotIndex = stack.dotIndex
                    });
                }
                if (stack.timer <= 0f) stacks.Remove(stack);
            }
            ShowBuffs();
            if (stacks.Count == 0) Destroy(this);
        }

        // The burn buffs count the stacks of each burn.
        private void ShowBuffs()
        {
            CharacterBody body = victim ? victim.body : null;
            if (!body) return;
            SetCount(body, RoR2Content.Buffs.OnFire, DotIndex.Burn);
            SetCount(body, DLC1Content.Buffs.StrongerBurn, DotIndex.StrongerBurn);
        }

        private void SetCount(CharacterBody body, BuffDef buff, DotIndex dotIndex)
        {
            if (!buff) return;
            int count = 0;
            foreach (DotStack stack in stacks) if (stack.dotIndex == dotIndex) count++;
            body.SetBuffCount(buff.buffIndex, count);
        }

        /// <summary>
        /// This stub has only the two burns, with Burn at 0. The game's enum has more kinds, with
        /// Bleed at 0 and Burn at 1, so stored numbers do not carry over.
        /// </summary>
        public enum DotIndex
        {
            None = -1,
            Burn,
            StrongerBurn,
        }
    }
}
