// Stand-in for the game (RoR2)'s RoR2.Console: the developer console that runs [ConCommand] methods, not the real library.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Host entry: <c>RoR2.Console.instance.SubmitCmd(sender, line)</c> runs one command line.
    /// The first word names the command (any case); the rest are its arguments, split on spaces,
    /// with double quotes keeping spaces inside one argument. Commands are the static methods
    /// marked [ConCommand] in the loaded assemblies marked
    /// [assembly: HG.Reflection.SearchableAttribute.OptIn], found on the first submit. The local
    /// player hosts, so ExecuteOnServer commands run here. An unknown command, or one that
    /// throws, is reported through Debug.Log and the game goes on.
    /// </summary>
    public class Console
    {
        public static Console instance { get; } = new Console();

        private Dictionary<string, MethodInfo> commands;

        public void SubmitCmd(NetworkUser sender, string cmd, bool recordSubmit = false)
        {
            List<string> words = Split(cmd);
            if (words.Count == 0) return;
            string name = words[0].ToLowerInvariant();
            words.RemoveAt(0);

            if (commands == null) commands = FindCommands();
            if (!commands.TryGetValue(name, out MethodInfo method))
            {
                Debug.Log("Command \"" + name + "\" not found.");
                return;
            }
            ConCommandArgs args = new ConCommandArgs { userArgs = words };
            try
            {
                method.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log("Command \"" + name + "\" failed: " + e.InnerException.Message);
            }
        }

        private static Dictionary<string, MethodInfo> FindCommands()
        {
            Dictionary<string, MethodInfo> found = new Dictionary<string, MethodInfo>();
            foreach (Type type in Searchable.Types())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    foreach (ConCommandAttribute attribute in method.GetCustomAttributes<ConCommandAttribute>(false))
                    {
                        ParameterInfo[] parameters = method.GetParameters();
                        if (parameters.Length != 1 || parameters[0].ParameterType != typeof(ConCommandArgs)) continue;
                        found[attribute.commandName.ToLowerInvariant()] = method;
                    }
                }
            }
            return found;
        }

        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            if (line == null) return words;
            StringBuilder word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }
    }
}
