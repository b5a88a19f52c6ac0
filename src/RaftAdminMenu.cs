/*
 * Binds the menu's settings through BepInEx, then creates a hidden, persistent GameObject carrying
 * the AdminMenu component, and rebuilds it whenever it disappears. FileLog appends timestamped
 * lines to two files: one beside the plugin assembly and one on the desktop. It works out both
 * paths lazily, once, and swallows every lookup or write failure, so logging never throws. The
 * static setting properties fall back to built-in defaults while the config entries are null, so
 * other code can read them before Awake runs or after binding fails.
 */
using System;
using System.Reflection;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace RaftAdminMenu
{
    public static class FileLog
    {
        private static string pluginPath;
        private static string desktopPath;
        private static bool inited;
        public static string DesktopLog { get { Init(); return desktopPath; } }
        public static string PluginLog { get { Init(); return pluginPath; } }
        public static void Init()
        {
            // The flag is set before the lookups, so a failed lookup is not retried: that path
            // stays null and Write skips that file from then on.
            if (inited) return;
            inited = true;
            try
            {
                string d = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                if (!string.IsNullOrEmpty(d)) desktopPath = Path.Combine(d, "RaftAdminMenu_log.txt");
            }
            catch (Exception) {}
            try
            {
                string a = Assembly.GetExecutingAssembly().Location;
                if (!string.IsNullOrEmpty(a))
                    pluginPath = Path.Combine(Path.GetDirectoryName(a), "RaftAdminMenu.log");
            }
            catch (Exception) {}
        }
        public static void Write(string s)
        {
            Init();
            // For example, "saved" written at 14:03:09 becomes "14:03:09  saved" followed by CRLF,
            // and the same line is sent to both files.
            string line = DateTime.Now.ToString("HH:mm:ss") + "  " + s + "\r\n";
            try { if (pluginPath != null) File.AppendAllText(pluginPath, line); } catch (Exception) {}
            try { if (desktopPath != null) File.AppendAllText(desktopPath, line); } catch (Exception) {}
        }
    }

    [BepInPlugin("com.raftadmin.menu", "Raft Admin Menu", AdminMenuPlugin.Version)]
    public class AdminMenuPlugin : BaseUnityPlugin
    {
        public const string Version = "1.4.0";
        internal static ManualLogSource Log;
        private static ConfigEntry<KeyCode> cfgKey;
        private static ConfigEntry<bool> cfgButton;
        private static ConfigEntry<float> cfgDist, cfgSpread, cfgHeight, cfgSpeed;
        private GameObject host;

        /// <summary>
        /// The entries are null until Awake binds them, or stay null if binding threw; each
        /// fallback matches the default passed to Config.Bind.
        /// </summary>
        internal static KeyCode MenuKey { get { return cfgKey == null ? KeyCode.P : cfgKey.Value; } }
        /// <summary>
        /// With no config entry the button is shown, matching the bound default of true.
        /// </summary>
        internal static bool ShowButton { get { return cfgButton == null || cfgButton.Value; } }
        internal static float Distance { get { return cfgDist == null ? 18f : cfgDist.Value; } }
        internal static float Spread { get { return cfgSpread == null ? 8f : cfgSpread.Value; } }
        internal static float Height { get { return cfgHeight == null ? 0.5f : cfgHeight.Value; } }
        internal static float Speed { get { return cfgSpeed == null ? 3f : cfgSpeed.Value; } }

        void Awake()
        {
            Log = Logger;
            FileLog.Write("=== Raft Admin Menu " + Version + " Awake() ran. Unity " + Application.unityVersion + " ===");
            // Binding has its own try block so a config failure still lets the host be created
            // below with the fallback values.
            try
            {
                cfgKey = Config.Bind("General", "MenuKey", KeyCode.P, "Key that opens/closes the menu (F7 and Insert always work too)");
                cfgButton = Config.Bind("General", "ShowButton", true, "Show a small ADMIN MENU button in the top-left corner");
                cfgDist = Config.Bind("Spawn", "Distance", 18f, "How far in front of you items appear (meters)");
                cfgSpread = Config.Bind("Spawn", "Spread", 8f, "Random left/right spread (meters)");
                cfgHeight = Config.Bind("Spawn", "HeightOffset", 0.5f, "Spawn height relative to your feet. Raise it if items spawn under water");
                cfgSpeed = Config.Bind("Spawn", "DriftSpeed", 3f, "Speed items float toward you (m/s)");
            }
            catch (Exception e)
            {
                FileLog.Write("Config bind failed (using defaults): " + e.Message);
            }
            try
            {
                CreateHost();
                Log.LogInfo("Raft Admin Menu " + Version + " loaded. Press P, F7 or Insert, or click the ADMIN MENU button.");
            }
            catch (Exception e)
            {
                FileLog.Write("CreateHost FAILED: " + e);
                Log.LogError(e);
            }
        }

        void Update()
        {
            // Unity's overloaded == also reports destroyed objects as null, so a host removed at
            // runtime is rebuilt on the next frame; a failed rebuild is retried on the frame after
            // that.
            if (host == null)
            {
                try { CreateHost(); } catch (Exception e) { FileLog.Write("Re-create host failed: " + e.Message); }
            }
        }

        private void CreateHost()
        {
            host = new GameObject("RaftAdminMenuHost");
            // HideAndDontSave keeps the host out of the hierarchy and out of saved scenes, and
            // DontDestroyOnLoad keeps it alive across scene loads.
            host.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(host);
            host.AddComponent<AdminMenu>();
            FileLog.Write("Menu host object created.");
        }
    }
}
