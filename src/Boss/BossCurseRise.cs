using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    // The curse spreads over him: he holds still through the clip while the seal bursts around him,
    // then goes back to his main state.
    public class BossCurseRise : BossState {
        public override void OnEnter() {
            base.OnEnter();
            Play("CurseSpread", 0.8f, 0.08f, "Land");
            Say(SasukeVoiceLines.AwakenReady, true);
            Util.PlaySound(CursedSealSounds.burst, gameObject);
            // Spawned on the server only and sent to clients.
            if (NetworkServer.active && CursedSealContent.burstEffect) EffectManager.SpawnEffect(CursedSealContent.burstEffect, new EffectData { origin = characterBody.corePosition, scale = 5f }, true);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            Hold();
            // Only the authority ends the state, at the same 0.8 passed to Play above.
            if (isAuthority && fixedAge >= 0.8f) outer.SetNextStateToMain();
        }

        public override void OnExit() { Release(0.15f); base.OnExit(); }

        /// <summary>
        /// Only Death-priority interrupts can cut the spread short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
