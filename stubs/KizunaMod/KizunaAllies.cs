// Stand-in for the other character mods whose survivors partner Sasuke through KizunaMod (Naruto,
// Minato, ...): each ally is a plain body of the name its mod gives it, not the real mods.
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>
    /// Allies from other character mods: brought in as plain bodies on the player's team and
    /// registered with Kizuna as characters; they raise their mod's signals and answer its checks
    /// only when asked to.
    /// </summary>
    public static partial class KizunaAllies
    {
        // What each ally has set on, under its mod's name for it, with where the ally stood then.
        private static readonly Dictionary<(CharacterBody ally, string key), Vector3> marks =
            new Dictionary<(CharacterBody, string), Vector3>();

        /// <summary>
        /// A plain body of the name ("NarutoSageBody") on the player's team with its feet at the
        /// spot, registered as a character with no ready test and no charge effect, unless its mod
        /// already registered it.
        /// </summary>
        public static CharacterBody Bring(string bodyName, Vector3 position)
        {
            string shortName = bodyName.EndsWith("Body") ? bodyName.Substring(0, bodyName.Length - 4) : bodyName;
            CharacterMaster master = new MasterSummon
            {
                masterPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/" + shortName + "Master"),
                position = position,
                rotation = Quaternion.identity,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            CharacterBody ally = master ? master.GetBody() : null;
            if (ally && !Kizuna.characters.ContainsKey(Kizuna.NameOf(ally)))
            {
                Kizuna.RegisterCharacter(Kizuna.NameOf(ally), null, null);
            }
            return ally;
        }

        /// <summary>
        /// The ally of the mod the name begins with (for "NarutoSage.ArtHit", the NarutoSageBody
        /// nearest the point) acts: a signal some mod listens for is raised from it, about the
        /// enemy nearest it, with the value; any other name is something the ally answers for
        /// itself, set on (value not 0) or off: Kizuna's check of that name is true of it, and its
        /// places of that name are where it stood. Returns why it can't, or null.
        /// </summary>
        public static string Signal(string name, float value, Vector3 near)
        {
            int dot = name.IndexOf('.');
            string bodyName = (dot > 0 ? name.Substring(0, dot) : name) + "Body";
            CharacterBody ally = Kizuna.Nearest(near, body => Kizuna.NameOf(body) == bodyName);
            if (!ally)
            {
                return "No " + bodyName + " about";
            }
            if (Kizuna.handlers.TryGetValue(name, out List<Action<Kizuna.Signal>> listeners) && listeners.Count > 0)
            {
                CharacterBody foe = Kizuna.Nearest(ally.corePosition, body => Kizuna.IsEnemy(body, ally));
                Kizuna.Raise(name, new Kizuna.Signal { source = ally, other = foe, point = foe ? foe.corePosition : ally.corePosition, value = value });
                return null;
            }
            if (value != 0f)
            {
                marks[(ally, name)] = ally.footPosition;
            }
            else
            {
                marks.Remove((ally, name));
            }
            if (!Kizuna.checks.ContainsKey(name))
            {
                Kizuna.RegisterCheck(name, body => marks.ContainsKey((body, name)));
            }
            if (!Kizuna.places.ContainsKey(name))
            {
                Kizuna.RegisterPlaces(name, body => marks.TryGetValue((body, name), out Vector3 at) ? new[] { at } : Array.Empty<Vector3>());
            }
            return null;
        }
    }
}
