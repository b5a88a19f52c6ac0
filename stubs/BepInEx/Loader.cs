// Stand-in for the BepInEx mod loader (BepInEx.dll): the plugin attribute, the plugin base class
// with its logger and config file, and the loading of the DLLs in BepInEx/plugins. It does not
// patch or inject into a game: the game stand-in calls Loader.Load at its start.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; private set; }
        public string Name { get; private set; }
        public string Version { get; private set; }

        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ManualLogSource Logger { get; private set; }
        public ConfigFile Config { get; private set; }

        // Set up before Awake, so that the plugin can log and bind its settings there.
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Loader.GameDir, "BepInEx", "config", info.GUID + ".cfg"));
        }
    }

    public static class Loader
    {
        public static string GameDir { get; private set; }

        // Adds every plugin class of the DLLs in BepInEx/plugins to one object kept across
        // loads, and returns that object.
        public static GameObject Load(string gameDir)
        {
            GameDir = gameDir;
            ManualLogSource log = new ManualLogSource("BepInEx");
            GameObject host = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(host);
            string dir = Path.Combine(gameDir, "BepInEx", "plugins");
            if (!Directory.Exists(dir)) return host;
            foreach (string file in Directory.GetFiles(dir, "*.dll"))
            {
                foreach (Type t in Assembly.LoadFrom(file).GetTypes())
                {
                    BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(t, typeof(BepInPlugin));
                    if (info == null || t.IsAbstract || !t.IsSubclassOf(typeof(BaseUnityPlugin))) continue;
                    log.LogInfo("Loading [" + info.Name + " " + info.Version + "]");
                    host.AddComponent(t);
                }
            }
            return host;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; private set; }

        public ManualLogSource(string sourceName) { SourceName = sourceName; }

        public void LogInfo(object data) { Write("Info", data); }
        public void LogError(object data) { Write("Error", data); }

        void Write(string level, object data) { Console.WriteLine("[" + level + ": " + SourceName + "] " + data); }
    }
}
