// The test helpers: start the plug-in once through the example's host, as the example does, give
// each test a fresh run with no other bodies about, and read what the run shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityStates;
using RoR2;
using SasukeShippudenMod.Forms;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game and the stand-in world are one process-wide state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SasukeShippudenMod.Tests
{
    public static class Game
    {
        // A new run with the survivor ticked through his intro, on the lobby's default loadout;
        // bodies left by earlier tests are gone.
        public static CharacterBody Fresh()
        {
            if (!Host.plugin)
            {
                // The plug-in keeps its options in BepInEx/config under the working directory: the
                // tests run in an emptied folder of their own, so they start from the defaults and
                // never touch a user's file.
                string folder = Path.Combine(AppContext.BaseDirectory, "game");
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
                Directory.SetCurrentDirectory(folder);
            }
            Host.Start();
            Host.loadout = new Loadout();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToArray())
            {
                if (body.master) Object.DestroyImmediate(body.master.gameObject);
                Object.DestroyImmediate(body.gameObject);
            }
            CharacterBody player = Host.StartRun();
            World.Tick(4f);
            // No crit rolls, so damage is exactly what the coefficients give.
            player.baseCrit = 0f;
            player.RecalculateStats();
            return player;
        }

        // A plain enemy on the ground the given metres ahead of the player, after one tick.
        public static CharacterBody Enemy(float ahead)
        {
            CharacterBody enemy = Host.SpawnEnemy(ahead);
            World.Step();
            return enemy;
        }

        public static void Tick(float seconds)
        {
            World.Tick(seconds);
        }

        // The body given 100000 health, full, so that it outlasts the test's blows.
        public static CharacterBody Sturdy(CharacterBody body)
        {
            body.baseMaxHealth = 100000f;
            body.RecalculateStats();
            body.healthComponent.health = body.maxHealth;
            return body;
        }

        // Presses the primary the given times, each time waiting for the blow to end.
        public static void Swing(int times)
        {
            for (int i = 0; i < times; i++)
            {
                Host.Submit("press primary");
                Tick(0.05f);
                for (int n = 0; n < 60 && !(State(Host.player, "Weapon") is Idle); n++) World.Step();
            }
        }

        // The player in the Cursed Seal with a full gauge, as kills and skills would fill it, past
        // the 0.6 s entrance: the form key pressed.
        public static CharacterBody EnterForm(CharacterBody player)
        {
            FormGauge.Add(player, 100f);
            Host.Submit("key X");
            Tick(0.7f);
            return player;
        }

        // A blow from the attacker onto the victim, as its attack would land it.
        public static void Strike(CharacterBody attacker, CharacterBody victim, float damage)
        {
            victim.healthComponent.TakeDamage(new DamageInfo
            {
                attacker = attacker.gameObject,
                inflictor = attacker.gameObject,
                damage = damage,
                position = victim.corePosition,
                procCoefficient = 1f,
            });
        }

        // The attacker's killing blow.
        public static void Kill(CharacterBody attacker, CharacterBody victim)
        {
            Strike(attacker, victim, 1e9f);
            Assert.False(victim.healthComponent.alive);
            World.Step();
        }

        // A blow from nowhere, past armour, of the given share of the body's full health.
        public static void Hit(CharacterBody body, float share)
        {
            body.healthComponent.TakeDamage(new DamageInfo
            {
                damage = share * body.healthComponent.fullCombinedHealth,
                damageType = DamageType.BypassArmor,
                position = body.corePosition,
            });
        }

        // What the coefficients deal at his base damage of 12, rounded to the hundredth as Hits.On
        // reports it.
        public static double[] Damage(params double[] coefficients)
        {
            return coefficients.Select(c => Math.Round(c * 12, 2)).ToArray();
        }

        public static EntityState State(CharacterBody body, string machine)
        {
            return EntityStateMachine.FindByCustomName(body.gameObject, machine).state;
        }

        // What a console line printed.
        public static string Said(string line)
        {
            TextWriter before = System.Console.Out;
            StringWriter text = new StringWriter();
            System.Console.SetOut(text);
            try
            {
                Host.Submit(line);
            }
            finally
            {
                System.Console.SetOut(before);
            }
            return text.ToString();
        }
    }

    // The hits dealt while it is in use, as the server reports them.
    internal sealed class Hits : IDisposable
    {
        public readonly List<DamageReport> reports = new List<DamageReport>();

        public Hits()
        {
            GlobalEventManager.onServerDamageDealt += reports.Add;
        }

        // The damage the body took, in order, rounded to the hundredth; only hits of the given
        // proc coefficient when one is given.
        public double[] On(CharacterBody victim, float proc = -1f)
        {
            return reports.Where(r => r.victimBody == victim && (proc < 0f || r.damageInfo.procCoefficient == proc))
                .Select(r => Math.Round(r.damageDealt, 2)).ToArray();
        }

        // The hits on the victim of the coefficient times the player's damage.
        public DamageReport[] Of(CharacterBody victim, float coefficient)
        {
            float damage = Host.player.damage * coefficient;
            return reports.Where(r => r.victimBody == victim && Mathf.Abs(r.damageInfo.damage - damage) < 0.001f).ToArray();
        }

        public void Dispose()
        {
            GlobalEventManager.onServerDamageDealt -= reports.Add;
        }
    }
}
