// Stand-in for HG's attribute search: the assembly-level opt-in the game looks for, not the real library.
using System;

namespace HG.Reflection
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class SearchableAttribute : Attribute
    {
        [AttributeUsage(AttributeTargets.Assembly)]
        public class OptIn : Attribute
        {
        }
    }
}
