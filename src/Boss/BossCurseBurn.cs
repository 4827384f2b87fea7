using EntityStates;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    // The price of the curse: he buckles, grey wisps shed off his chest, and he sinks to a kneel; the
    // wisps stop the moment he leaves the state. Flagged as down the whole time.
    public class BossCurseBurn : BossState {
        private const float bent = 0.35f;
        private bool kneeling;
        private GameObject wisps;

        public override void OnEnter() {
            base.OnEnter();
            Play("CurseSpread", 1.05f, 0.1f, "Land");
            Say(SasukeVoiceLines.Hurt, true);
            Transform chest = Child("Chest");
            // Sits on the chest, or on the body itself when there is no Chest.
            if (CursedSealContent.exhaustionPrefab) { wisps = Instantiate(CursedSealContent.exhaustionPrefab, chest ? chest : this.transform); wisps.transform.localPosition = Vector3.zero; }
            // The down flag is set and cleared on the server only. OnExit clears it however the
            // state ends.
            if (NetworkServer.active) SasukeBossMechanics.SetDown(characterBody, true);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            Hold();
            // The kneel plays once, at the same 1.05 given to the first clip.
            if (!kneeling && fixedAge >= 1.05f) { kneeling = true; Play("DiveLand", 2.25f, 0.12f, "Land"); }
            // The whole burn lasts 3 s: 1.05 s buckling, then about 1.95 s kneeling.
            if (isAuthority && fixedAge >= 3f) outer.SetNextStateToMain();
        }

        public override void OnExit() {
            if (NetworkServer.active) SasukeBossMechanics.SetDown(characterBody, false);
            if (wisps) {
                // Emission stops, and the wisps already out get a second to fade.
                foreach (ParticleSystem p in wisps.GetComponentsInChildren<ParticleSystem>()) p.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                Destroy(wisps, 1f);
            }
            Release(0.25f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
