// Stand-in for Unity's UnityEngine.DefaultExecutionOrder: the members the mod calls, not the real library.
using System;

namespace UnityEngine
{
    // Orders the world's FixedUpdate, Update and LateUpdate calls: lower first (World).
    [AttributeUsage(AttributeTargets.Class)]
    public partial class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        internal int order { get; }
    }
}
