// The one test helper: starts the plug-in once through the example's host, as the example does,
// and gives each test a fresh run with no other bodies about.
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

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
                string folder = Path.Combine(System.AppContext.BaseDirectory, "game");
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
    }
}
