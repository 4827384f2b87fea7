/*
 * Tracks Heat stacks per body on the server. Each whole stack is an expiry time in a queue, and
 * fractions carry over in pending until they make a whole stack. Add creates the component on
 * demand, Spend empties the queue and returns how many stacks there were, and FixedUpdate drops
 * stacks whose time has passed. Every change goes through Sync, which writes the capped count to
 * the buff. Known reads the exact queue on the server and the buff count elsewhere.
 */
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Heat stacks held on the server, each with its own expiry; the buff count mirrors them for clients.
    public class Heat : MonoBehaviour
    {
        // The most stacks shown on the buff.
        public const int syncedCap = 255;

        /// <summary>
        /// Set by Add right after AddComponent; FixedUpdate does nothing while it is unset.
        /// </summary>
        private CharacterBody body;
        private readonly Queue<float> expiries = new Queue<float>();
        /// <summary>
        /// Fractional remainder carried between Adds. For example, two Adds of 0.6 give one stack
        /// with 0.2 left over.
        /// </summary>
        private float pending;
        /// <summary>
        /// Starts at -1 so the first Sync always writes the buff, even for a count of 0.
        /// </summary>
        private int shown = -1;

        public static void Add(CharacterBody body, float amount)
        {
            if (!NetworkServer.active || !body || amount <= 0f) return;

            Heat heat = body.GetComponent<Heat>();
            if (!heat)
            {
                heat = body.gameObject.AddComponent<Heat>();
                heat.body = body;
            }

            heat.pending += amount;
            // Every stack from one Add shares one expiry. Because the lifetime is constant, the
            // queue stays sorted by expiry.
            float expiry = Time.fixedTime + SasukeStaticValues.heatLifetime;
            while (heat.pending >= 1f)
            {
                heat.pending -= 1f;
                heat.expiries.Enqueue(expiry);
            }
            heat.Sync();
        }

        public static int Spend(CharacterBody body)
        {
            Heat heat = body ? body.GetComponent<Heat>() : null;
            // Off the server, or with no component, nothing is spent and 0 is returned.
            if (!NetworkServer.active || !heat) return 0;

            int spent = heat.expiries.Count;
            heat.expiries.Clear();
            heat.Sync();
            return spent;
        }

        public static int Known(CharacterBody body)
        {
            if (!body) return 0;

            // On clients, or before any Add, the answer comes from the buff count, which is capped
            // at syncedCap.
            Heat heat = NetworkServer.active ? body.GetComponent<Heat>() : null;
            if (!heat) return SasukeBuffs.heatBuff ? body.GetBuffCount(SasukeBuffs.heatBuff) : 0;

            return heat.expiries.Count;
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !body) return;

            bool changed = false;
            // Peeking only the front is enough because expiries are queued in ascending order.
            while (expiries.Count > 0 && expiries.Peek() <= Time.fixedTime)
            {
                expiries.Dequeue();
                changed = true;
            }
            if (changed) Sync();
        }

        private void Sync()
        {
            int count = Mathf.Min(expiries.Count, syncedCap);
            // Nothing is written when the capped count is unchanged, so repeated Syncs cost no
            // buff updates.
            if (count == shown || !SasukeBuffs.heatBuff || !body) return;

            shown = count;
            body.SetBuffCount(SasukeBuffs.heatBuff.buffIndex, count);
        }
    }
}
