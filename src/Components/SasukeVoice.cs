using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    /// <summary>
    /// Voice lines off events: on death, after a heavy hit, and when the
    /// gauge fills up for the transformation. Cooldowns keep them from
    /// playing back-to-back.
    /// </summary>
    public class SasukeVoice : MonoBehaviour
    {
        /// <summary>
        /// A heavy hit is a single-frame loss of at least 15% of full combined health, shields
        /// included.
        /// </summary>
        const float heavyHit = 0.15f;
        const float hurtCooldown = 4f;
        const float readyCooldown = 30f;
        const float settleTime = 5f;

        CharacterBody body;
        HealthComponent health;
        float born;
        float lastHurt = -99f;
        float lastReady = -99f;
        float lastHealth;
        int lastGauge;
        bool wasAlive = true;

        void Start()
        {
            body = GetComponent<CharacterBody>();
            health = GetComponent<HealthComponent>();
            born = Time.time;
            // Seeding avoids a false hurt line on the first frame.
            if (health) lastHealth = health.combinedHealth;
            if (body && SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal.CursedSealContent.gaugeBuff)
                lastGauge = body.GetBuffCount(SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal.CursedSealContent.gaugeBuff);
        }

        void Update()
        {
            // Once dead, the component stays silent for good, so the death line plays only once.
            if (!body || !health || !wasAlive) return;
            bool form = SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal.CursedSealContent.IsTransformed(body);

            if (!health.alive)
            {
                wasAlive = false;
                StormVoice.Say(gameObject, form ? SasukeVoiceLines.FormDeath : SasukeVoiceLines.Death, 1f, true);
                return;
            }

            float now = Time.time;
            // Healing simply raises the baseline; only drops between consecutive frames are
            // measured.
            float current = health.combinedHealth;
            // a big chunk taken in one go, and not too often
            if (lastHealth - current >= heavyHit * health.fullCombinedHealth && now - lastHurt > hurtCooldown)
            {
                lastHurt = now;
                StormVoice.Say(gameObject, form ? SasukeVoiceLines.FormHurt : SasukeVoiceLines.Hurt, 1f, false);
            }
            lastHealth = current;

            int gauge = SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal.CursedSealContent.gaugeBuff
                ? body.GetBuffCount(SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal.CursedSealContent.gaugeBuff) : 0;
            // The gauge counts as ready at 25 stacks of the buff.
            float threshold = CursedSealStaticValues.enterThreshold;
            // not while things are still settling after spawning; only rising edges count
            if (!form && now - born > settleTime
                && lastGauge < threshold && gauge >= threshold && now - lastReady > readyCooldown)
            {
                lastReady = now;
                StormVoice.Say(gameObject, SasukeVoiceLines.AwakenReady, 1f, false);
            }
            lastGauge = gauge;
        }
    }

    /// <summary>
    /// The quote on the character-select screen. Only the character shown to
    /// the local player speaks; walking away silences it.
    /// </summary>
    public class SasukeLobbyVoice : MonoBehaviour
    {
        const float delay = 0.25f;
        float shownAt;
        bool said;

        void OnEnable()
        {
            shownAt = Time.unscaledTime;
            said = false;
        }

        void OnDisable()
        {
            VoiceBox.Hush(gameObject);
        }

        void Update()
        {
            // by the time you are reading the slot you have seen its model appear
            if (said || Time.unscaledTime - shownAt < delay) return;
            // Set before the local-player check, so a slot owned by another player never speaks,
            // even later.
            said = true;
            var slot = GetComponentInParent<RoR2.SurvivorMannequins.SurvivorMannequinSlotController>();
            // A slot with no network user still speaks.
            if (slot && slot.networkUser && !slot.networkUser.isLocalPlayer) return;

            StormVoice.Say(gameObject, SasukeVoiceLines.Lobby, 1f, true);
        }
    }
}
