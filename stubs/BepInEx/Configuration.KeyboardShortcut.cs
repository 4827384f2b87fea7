// Stand-in for BepInEx's BepInEx.Configuration.KeyboardShortcut: the members the mod calls, not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    /// <summary>
    /// A key with optional modifier keys. There is no keyboard here: the host presses a key with
    /// <see cref="Press"/>, and it counts as pressed for the next tick only (RoR2Application's
    /// LateUpdate lets it go).
    /// </summary>
    public struct KeyboardShortcut
    {
        private static readonly HashSet<KeyCode> pressedThisTick = new HashSet<KeyCode>();

        private KeyCode MainKey { get; }
        private IEnumerable<KeyCode> Modifiers => modifiers ?? Enumerable.Empty<KeyCode>();

        private readonly KeyCode[] modifiers;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            this.modifiers = modifiers ?? new KeyCode[0];
        }

        // Host input: the key goes down for one tick.
        public static void Press(KeyCode key)
        {
            pressedThisTick.Add(key);
        }

        internal static void EndTick()
        {
            pressedThisTick.Clear();
        }

        // The main key went down this tick with every modifier.
        public bool IsDown()
        {
            return pressedThisTick.Contains(MainKey) && Modifiers.All(pressedThisTick.Contains);
        }

        // As BepInEx writes it: the modifiers, then the main key ("LeftShift + X").
        public override string ToString()
        {
            return string.Join(" + ", Modifiers.Select(key => key.ToString()).Concat(new[] { MainKey.ToString() }));
        }

        // As the config file holds it: the main key, then the modifiers ("X + LeftShift").
        internal string Serialize()
        {
            return string.Join(" + ", new[] { MainKey }.Concat(Modifiers).Select(key => key.ToString()));
        }

        // A file's text back into a shortcut; false if a key has no such name.
        internal static bool TryDeserialize(string text, out KeyboardShortcut shortcut)
        {
            shortcut = default;
            List<KeyCode> keys = new List<KeyCode>();
            foreach (string name in text.Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Enum.TryParse(name, true, out KeyCode key)) return false;
                keys.Add(key);
            }
            if (keys.Count == 0) return false;
            shortcut = new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
            return true;
        }
    }
}
