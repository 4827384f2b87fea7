// Stand-in for the game (RoR2)'s RoR2.ConCommandAttribute: the members the mod calls, not the real library.
using System;

namespace RoR2
{
    // Marks a static method taking ConCommandArgs as a console command; Console finds it in the assemblies that opt in.
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ConCommandAttribute : HG.Reflection.SearchableAttribute
    {
        public string commandName;
        public ConVarFlags flags;
        public string helpText;
    }
}
