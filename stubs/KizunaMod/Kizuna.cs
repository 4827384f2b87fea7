// Stand-in for the KizunaMod framework's Kizuna hub: registries, signals, checks, partners and helpers, not the real framework.
// handlers and threads only the tests read besides the stand-ins: to drop a listener they added, and to see a link thread drawn.
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>
    /// The bond hub that character mods share: who takes part, their halves of each combo, named
    /// signals, checks, prefabs and places they publish to each other.
    /// </summary>
    public static partial class Kizuna
    {
        /// <summary>A named event passed between character mods.</summary>
        public partial class Signal
        {
            public CharacterBody source;
            public CharacterBody other;
            public Vector3 point;
            public float value;
        }

        // Characters by body name: when they show their form (null: always ready), and the effect spawned as a bond charges.
        internal static readonly Dictionary<string, (Func<CharacterBody, bool> shown, GameObject chargeEffect)> characters =
            new Dictionary<string, (Func<CharacterBody, bool>, GameObject)>();
        // Each character's half of a combo, by combo name and body name.
        private static readonly Dictionary<(string combo, string body), Type> parts = new Dictionary<(string, string), Type>();
        public static readonly Dictionary<string, List<Action<Signal>>> handlers = new Dictionary<string, List<Action<Signal>>>();
        internal static readonly Dictionary<string, Func<CharacterBody, bool>> checks = new Dictionary<string, Func<CharacterBody, bool>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, Func<CharacterBody, IEnumerable<Vector3>>> places =
            new Dictionary<string, Func<CharacterBody, IEnumerable<Vector3>>>();

        // Visual only: the link threads drawn and the buff-bound visuals asked for, recorded.
        public static readonly List<(CharacterBody from, CharacterBody to)> threads = new List<(CharacterBody, CharacterBody)>();
        private static readonly List<(BuffDef buff, Func<GameObject> prefab, string childName, float scale)> shows =
            new List<(BuffDef, Func<GameObject>, string, float)>();

        public static void RegisterCharacter(string bodyName, Func<CharacterBody, bool> shown, GameObject chargeEffect)
        {
            characters[bodyName] = (shown, chargeEffect);
        }

        public static void RegisterPart<T>(string comboName, string bodyName) where T : KizunaPart
        {
            parts[(comboName, bodyName)] = typeof(T);
        }

        /// <summary>
        /// The framework begins a bond of the body's: with a partner about (the nearest living ally
        /// registered as a character) and both ready (their registered shown test, where they have
        /// one), each one's registered charge effect is spawned on it, then each one's registered
        /// half starts on its "Body" machine with the combo's table, on the enemy nearest the body:
        /// the target is under that enemy, and the frame's forward runs level from the body to it.
        /// Returns why the bond can't begin, or null once it has.
        /// </summary>
        public static string Begin(string comboName, CharacterBody body)
        {
            if (!KizunaCombos.tables.TryGetValue(comboName, out KizunaCombo combo))
            {
                return "No combo " + comboName;
            }
            if (!body || !parts.ContainsKey((comboName, NameOf(body))))
            {
                return "No half of " + comboName + " for this body";
            }
            CharacterBody partner = Nearest(body.corePosition,
                other => other != body && TeamOf(other) == TeamOf(body) && characters.ContainsKey(NameOf(other)));
            if (!partner)
            {
                return "No partner about";
            }
            foreach (CharacterBody one in new[] { body, partner })
            {
                if (characters.TryGetValue(NameOf(one), out var character) && character.shown != null && !character.shown(one))
                {
                    return NameOf(one) + " is not ready";
                }
            }
            CharacterBody enemy = Nearest(body.corePosition, other => IsEnemy(other, body));
            if (!enemy)
            {
                return "No enemy about";
            }
            Vector3 target = enemy.footPosition;
            Vector3 forward = Level(target - body.footPosition, Level(body.transform.forward, Vector3.forward));
            foreach (CharacterBody one in new[] { body, partner })
            {
                if (characters.TryGetValue(NameOf(one), out var character) && character.chargeEffect)
                {
                    EffectManager.SpawnEffect(character.chargeEffect, new EffectData { origin = one.corePosition, rootObject = one.gameObject }, true);
                }
            }
            Start(comboName, body, partner, target, forward, combo);
            Start(comboName, partner, body, target, forward, combo);
            return null;
        }

        // This body's registered half of the combo, if it has one, on its "Body" machine.
        private static void Start(string comboName, CharacterBody body, CharacterBody partner, Vector3 target, Vector3 forward, KizunaCombo combo)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
            if (!parts.TryGetValue((comboName, NameOf(body)), out Type type) || !machine)
            {
                return;
            }
            KizunaPart part = (KizunaPart)Activator.CreateInstance(type);
            part.combo = combo;
            part.target = target;
            part.forward = forward;
            part.right = Vector3.Cross(Vector3.up, forward);
            part.partner = partner;
            machine.SetNextState(part);
        }

        /// <summary>The living body nearest the point of those the test passes, or null.</summary>
        internal static CharacterBody Nearest(Vector3 point, Func<CharacterBody, bool> which)
        {
            CharacterBody nearest = null;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (other && other.healthComponent && other.healthComponent.alive && which(other)
                    && (!nearest || (other.corePosition - point).sqrMagnitude < (nearest.corePosition - point).sqrMagnitude))
                {
                    nearest = other;
                }
            }
            return nearest;
        }

        /// <summary>A body of another team than the body's, neutral bodies aside.</summary>
        internal static bool IsEnemy(CharacterBody other, CharacterBody body)
        {
            TeamIndex team = TeamOf(other);
            return team != TeamOf(body) && team != TeamIndex.None && team != TeamIndex.Neutral;
        }

        public static void On(string signal, Action<Signal> handler)
        {
            if (!handlers.TryGetValue(signal, out List<Action<Signal>> list))
            {
                handlers[signal] = list = new List<Action<Signal>>();
            }
            list.Add(handler);
        }

        /// <summary>Runs every handler of the signal at once, in the order they were added.</summary>
        public static void Raise(string signal, Signal s)
        {
            if (!handlers.TryGetValue(signal, out List<Action<Signal>> list))
            {
                return;
            }
            foreach (Action<Signal> handler in list.ToArray())
            {
                handler(s);
            }
        }

        public static void Raise(string signal, CharacterBody source, Vector3 point)
        {
            Raise(signal, new Signal { source = source, point = point });
        }

        public static void Share(string key, GameObject prefab)
        {
            prefabs[key] = prefab;
        }

        /// <summary>A prefab another mod shared under the key, or null until it is shared.</summary>
        public static GameObject Shared(string key)
        {
            return prefabs.TryGetValue(key, out GameObject prefab) ? prefab : null;
        }

        public static void RegisterCheck(string key, Func<CharacterBody, bool> check)
        {
            checks[key] = check;
        }

        /// <summary>Another mod's named test on a body; false when nobody registered the key.</summary>
        public static bool Check(string key, CharacterBody body)
        {
            return checks.TryGetValue(key, out Func<CharacterBody, bool> check) && check(body);
        }

        /// <summary>Another mod publishes positions it keeps for a body (kunai, mists).</summary>
        internal static void RegisterPlaces(string key, Func<CharacterBody, IEnumerable<Vector3>> find)
        {
            places[key] = find;
        }

        public static IEnumerable<Vector3> Places(string key, CharacterBody owner)
        {
            if (!owner || !places.TryGetValue(key, out Func<CharacterBody, IEnumerable<Vector3>> find))
            {
                return Array.Empty<Vector3>();
            }
            return find(owner);
        }

        /// <summary>
        /// A named transform another mod keeps on its bodies (a dragon); the partners here
        /// (KizunaAllies) are plain bodies that keep none.
        /// </summary>
        public static Transform Anchor(GameObject owner, string name)
        {
            return null;
        }

        /// <summary>
        /// The living bodies of a registered character on the same team as the body, itself
        /// excluded. Empty when that character isn't registered or none is about.
        /// </summary>
        public static List<CharacterBody> Partners(CharacterBody body, string partnerName)
        {
            List<CharacterBody> found = new List<CharacterBody>();
            if (!body || !characters.ContainsKey(partnerName))
            {
                return found;
            }
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (other && other != body && other.healthComponent && other.healthComponent.alive
                    && NameOf(other) == partnerName && TeamOf(other) == TeamOf(body))
                {
                    found.Add(other);
                }
            }
            return found;
        }

        public static void Thread(CharacterBody from, CharacterBody to)
        {
            threads.Add((from, to));
        }

        public static void ShowWhile(BuffDef buff, Func<GameObject> prefab, string childName, float scale)
        {
            shows.Add((buff, prefab, childName, scale));
        }

        /// <summary>
        /// The world floor under the point, probing from `up` above it to `down` below it; the
        /// point itself when nothing is hit.
        /// </summary>
        public static Vector3 Ground(Vector3 point, float up, float down)
        {
            if (Physics.Raycast(point + Vector3.up * up, Vector3.down, out RaycastHit hit, up + down, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                return hit.point;
            }
            return point;
        }

        public static Vector3 Ground(Vector3 point)
        {
            return Ground(point, 4f, 8f);
        }

        /// <summary>The direction flattened and normalised, or the fallback when it is (nearly) vertical or zero.</summary>
        public static Vector3 Level(Vector3 direction, Vector3 fallback)
        {
            direction.y = 0f;
            return direction.sqrMagnitude > 0.0001f ? direction.normalized : fallback;
        }

        // Characters are known by their body's catalog name.
        internal static string NameOf(CharacterBody body)
        {
            return BodyCatalog.GetBodyName(body.bodyIndex);
        }

        internal static TeamIndex TeamOf(CharacterBody body)
        {
            return body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
        }
    }
}
