// Stand-in for the KizunaMod framework's KizunaRivalBoss: a rival's two health bars and guard bar, not the real framework.
// guardFill only the tests read, to see the guard bar the mod shows.
using System;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace KizunaMod
{
    /// <summary>
    /// On a rival boss's body. His first bar can't kill him: a blow that would empty it leaves
    /// him at the last point of it and starts transitionState on his Body machine; PhaseTwo then
    /// gives him his second bar.
    /// </summary>
    public partial class KizunaRivalBoss : MonoBehaviour
    {
        public SerializableEntityStateType transitionState;
        public string phaseTwoNameToken;
        public string phaseTwoSubtitleToken;
        /// <summary>The second bar's length, as a share of the first.</summary>
        public float phaseTwoHealth = 1f;
        /// <summary>The longest a change may run, in seconds, before the second phase starts anyway.</summary>
        public float longestChange = 15f;

        public int phase = 1;
        public bool changing;
        /// <summary>Set by the rival's mod each tick; Kizuna paces the fight by it.</summary>
        public float paceBoost = 1f;

        // The guard bar under his health bar, as last set: fill 0 to 1, -1 hidden.
        public float guardFill = -1f;
        private Color guardColor;

        private CharacterBody body;
        private float changeStarted;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            // The body's other damage receivers may still raise a blow, so the first bar's cap is
            // a component of its own, added now to come after them all.
            gameObject.AddComponent<FirstBar>().rival = this;
        }

        private void FixedUpdate()
        {
            if (NetworkServer.active && changing && Time.fixedTime - changeStarted >= longestChange)
            {
                PhaseTwo();
            }
        }

        // In the first phase no blow takes him below one point of health; the first that would
        // starts the change.
        private void Cap(DamageInfo info)
        {
            if (phase != 1 || !body || !body.healthComponent)
            {
                return;
            }
            float left = Mathf.Max(0f, body.healthComponent.combinedHealth - 1f);
            // A crit doubles the blow and his armour scales it after the receivers run (as
            // HealthComponent does), so its cap is scaled back by the same.
            float multiplier = info.crit ? 2f : 1f;
            if ((info.damageType.damageType & DamageType.BypassArmor) == 0)
            {
                float armor = body.armor;
                multiplier *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            }
            if (info.damage * multiplier < left)
            {
                return;
            }
            info.damage = left / multiplier;
            if (!changing)
            {
                BeginChange();
            }
        }

        private class FirstBar : MonoBehaviour, IOnIncomingDamageServerReceiver
        {
            public KizunaRivalBoss rival;

            public void OnIncomingDamageServer(DamageInfo info)
            {
                if (rival)
                {
                    rival.Cap(info);
                }
            }
        }

        private void BeginChange()
        {
            changing = true;
            changeStarted = Time.fixedTime;
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            if (machine && transitionState.stateType != null)
            {
                machine.SetNextState((EntityState)Activator.CreateInstance(transitionState.stateType));
            }
        }

        /// <summary>The second phase: a full bar phaseTwoHealth times as long, his phase-two name and subtitle.</summary>
        public void PhaseTwo()
        {
            phase = 2;
            changing = false;
            if (!body)
            {
                return;
            }
            if (phaseTwoNameToken != null)
            {
                body.baseNameToken = phaseTwoNameToken;
            }
            if (phaseTwoSubtitleToken != null)
            {
                body.subtitleNameToken = phaseTwoSubtitleToken;
            }
            body.baseMaxHealth *= phaseTwoHealth;
            body.levelMaxHealth *= phaseTwoHealth;
            body.RecalculateStats();
            if (body.healthComponent)
            {
                body.healthComponent.health = body.healthComponent.fullHealth;
            }
        }

        public void SetGuard(float fill, Color color)
        {
            guardFill = fill;
            guardColor = color;
        }
    }
}
