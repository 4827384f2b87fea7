// Stand-in for BepInEx's BepInEx.BaseUnityPlugin and its attributes: the plug-in base the loader creates, not the real library.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// A plug-in: the loader adds it to a GameObject, so its Awake runs. Logger is named after
    /// the [BepInPlugin] name and Config is the plug-in's options in BepInEx/config/&lt;GUID&gt;.cfg
    /// (the BepInEx folder is in the working directory here); both are ready before Awake.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info != null ? info.Name : GetType().Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", (info != null ? info.GUID : GetType().Name) + ".cfg"), true, info);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        internal string GUID { get; }
        internal string Name { get; }
        internal string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    // Another plug-in this one needs; nothing kept, the host loads what it loads.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
        }
    }
}
