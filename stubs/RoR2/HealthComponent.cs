// Stand-in for the game (RoR2)'s RoR2.HealthComponent: the members the mod calls, not the real library.
using UnityEngine;
using UnityEngine.Networking;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// A body's health. TakeDamage runs through the On.RoR2.HealthComponent.TakeDamageProcess hooks
    /// to the game's process: the body's IOnIncomingDamageServerReceiver components see the hit
    /// first and may change or reject it; HiddenInvincibility or Immune block it unless it bypasses
    /// block; a crit doubles it; armor scales it by 100 / (100 + armor) (at least 1) unless it
    /// bypasses armor; then health drops, the hit's force pushes the body, its SetStateOnHurt sees
    /// the hit, onServerDamageDealt is raised with the DamageReport, and at zero health
    /// onCharacterDeathGlobal is raised.
    /// </summary>
    public partial class HealthComponent : global::UnityEngine.Networking.NetworkBehaviour
    {
        public CharacterBody body;
        public float health;

        public bool alive => health > 0f;
        public float fullHealth => body ? body.maxHealth : 0f;
        // There is no shield or barrier, so these are the health alone.
        public float combinedHealth => health;
        public float fullCombinedHealth => fullHealth;

        private void Awake()
        {
            if (!body) body = GetComponent<CharacterBody>();
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            if (damageInfo == null) return;
            global::On.RoR2.HealthComponent.RunTakeDamageProcess(this, damageInfo, (self, info) => self.TakeDamageProcess(info));
        }

        // How an attack lands a hit: the damage, then the game's on-hit effects.
        internal void TakeHit(DamageInfo damageInfo)
        {
            TakeDamage(damageInfo);
            GlobalEventManager.instance.OnHitEnemy(damageInfo, gameObject);
            GlobalEventManager.instance.OnHitAll(damageInfo, gameObject);
        }

        private void TakeDamageProcess(DamageInfo damageInfo)
        {
            if (!NetworkServer.active || !alive) return;
            if (!body) body = GetComponent<CharacterBody>();

            foreach (IOnIncomingDamageServerReceiver receiver in GetComponents<IOnIncomingDamageServerReceiver>())
            {
                receiver.OnIncomingDamageServer(damageInfo);
            }
            if (damageInfo.rejected) return;

            DamageType type = damageInfo.damageType.damageType;
            bool bypassBlock = (type & DamageType.BypassBlock) != 0;
            if (body && !bypassBlock && (body.HasBuff(RoR2Content.Buffs.HiddenInvincibility) || body.HasBuff(RoR2Content.Buffs.Immune)))
            {
                damageInfo.rejected = true;
                return;
            }

            float damage = damageInfo.damage;
            if (damageInfo.crit) damage *= 2f;
            if (body && damage > 0f && (type & DamageType.BypassArmor) == 0)
            {
                float armor = body.armor;
                float scale = armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
                damage = Mathf.Max(1f, damage * scale);
            }

            float before = combinedHealth;
            health = Mathf.Max(0f, health - damage);
            var report = new DamageReport(damageInfo, this, damage, before);
            if (damageInfo.force != Vector3.zero) TakeDamageForce(damageInfo.force);

            SetStateOnHurt onHurt = GetComponent<SetStateOnHurt>();
            if (onHurt) onHurt.OnTakeDamageServer(report);
            GlobalEventManager.ServerDamageDealt(report);
            if (!alive) GlobalEventManager.instance.OnCharacterDeath(report);
        }

        // Pushes the body's motor: velocity += force / mass.
        public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            CharacterMotor motor = body ? body.characterMotor : GetComponent<CharacterMotor>();
            if (motor) motor.ApplyForce(force, alwaysApply, disableAirControlUntilCollision);
        }

        // Health to zero at once, with onCharacterDeathGlobal raised; no damage is dealt.
        internal void Suicide(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageTypeCombo damageType = default)
        {
            if (!alive) return;
            float before = combinedHealth;
            var info = new DamageInfo
            {
                damage = before,
                position = transform.position,
                damageType = damageType,
                procCoefficient = 1f,
                attacker = killerOverride,
                inflictor = inflictorOverride
            };
            health = 0f;
            GlobalEventManager.instance.OnCharacterDeath(new DamageReport(info, this, before, before));
        }
    }
}
