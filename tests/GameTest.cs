using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tests share one engine, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game stand-in as its program does. This output folder is the game's folder: the
// build puts the plugin into its BepInEx/plugins, as a user installs it.
public abstract class GameTest
{
    protected static readonly string Plugins = Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins");
    protected static readonly string Cfg = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", "com.raftadmin.menu.cfg");
    static bool hooked;

    protected GameTest()
    {
        // The tests use the plugin's types as the copy that the loader loads, not one of their own.
        if (!hooked)
        {
            hooked = true;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name == "RaftAdminMenu" ? Assembly.LoadFrom(Path.Combine(Plugins, "RaftAdminMenu.dll")) : null;
        }
        if (File.Exists(Cfg)) File.Delete(Cfg);
    }

    // Starts the game, types the commands, one a line, and gives back what it printed.
    protected static string Play(params string[] commands)
    {
        TextWriter was = Console.Out;
        StringWriter sw = new StringWriter();
        Console.SetOut(sw);
        try { Program.Run(new StringReader(string.Join("\n", commands))); }
        finally { Console.SetOut(was); }
        return sw.ToString();
    }

    // The menu's status line is the last label of its window.
    protected static string Status { get { return Engine.Controls.Last(c => c.StartsWith("label: ")).Substring(7); } }

    protected static bool Open { get { return Engine.Controls.Contains("label: RAFT ADMIN MENU   v1.4.0"); } }
}
