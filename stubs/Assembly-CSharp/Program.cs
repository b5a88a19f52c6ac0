// Stand-in for the game's start (Assembly-CSharp): it makes the world, has the loader stand-in
// load BepInEx/plugins of the game's folder, and takes a user's keys and clicks as typed
// commands, one a line, running frames between them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;

public static class Program
{
    const string Help = "commands: key NAME | click TEXT [#N] | type FIELD TEXT | wait SECONDS | screen | world | hurt N";

    public static void Main(string[] args)
    {
        Run(Console.In);
    }

    public static void Run(TextReader input)
    {
        Engine.Reset();
        World.Create();
        Loader.Load(AppContext.BaseDirectory);
        Engine.Step();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length > 0 && !line.StartsWith("#")) Do(line);
        }
    }

    static void Do(string line)
    {
        Console.WriteLine("> " + line);
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        float n;
        KeyCode k;
        if (cmd == "key" && Enum.TryParse(arg, true, out k)) Engine.Press(k);
        else if (cmd == "click" && arg.Length > 0)
        {
            if (!Engine.Click(arg)) Console.WriteLine("no button \"" + arg + "\" on screen");
        }
        else if (cmd == "type" && arg.Length > 0)
        {
            sp = arg.IndexOf(' ');
            string field = sp < 0 ? arg : arg.Substring(0, sp);
            if (!Engine.Type(field, sp < 0 ? "" : arg.Substring(sp + 1))) Console.WriteLine("no field \"" + field + "\" on screen");
        }
        else if (cmd == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out n)) Engine.Run(n);
        else if (cmd == "screen") foreach (string c in Engine.Controls) Console.WriteLine(c);
        else if (cmd == "world") PrintWorld();
        else if (cmd == "hurt" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out n))
        {
            foreach (Stat s in new[] { World.Me.Stats.stat_health, World.Me.Stats.stat_hunger, World.Me.Stats.stat_thirst })
                s.Value = Math.Max(0f, s.Value - n);
        }
        else Console.WriteLine(Help);
    }

    static void PrintWorld()
    {
        foreach (Network_Player p in new[] { World.Me, World.Other })
        {
            Stats s = p.Stats;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1} at {2}: health {3:0}/{4:0}, hunger {5:0}/{6:0}, thirst {7:0}/{8:0}",
                p.characterSettings.Name, p.IsLocalPlayer ? " (you)" : "", p.transform.position,
                s.stat_health.Value, s.stat_health.Max, s.stat_hunger.Value, s.stat_hunger.Max, s.stat_thirst.Value, s.stat_thirst.Max));
        }
        var inv = World.Me.Inventory.counts.Select(c => c.Key + " x" + c.Value);
        Console.WriteLine("inventory: " + (inv.Any() ? string.Join(", ", inv) : "empty"));
        Console.WriteLine("game mode: " + GameManager.GameMode);
        Console.WriteLine("cursor: " + Cursor.lockState + ", " + (Cursor.visible ? "visible" : "hidden"));
        Console.WriteLine("crosshair: " + (World.Crosshair.activeSelf ? "active" : "hidden"));
        foreach (PickupItem it in UnityEngine.Object.FindObjectsOfType(typeof(PickupItem)))
        {
            Vector3 pos = it.transform.position;
            float speed = it.GetComponent<Rigidbody>().velocity.magnitude;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "pickup {0} x{1} at {2}, {3:0.0} m from you, {4}",
                it.item.baseItem.UniqueName, it.item.Amount, pos, (pos - World.Me.transform.position).magnitude,
                speed >= 0.05f ? string.Format(CultureInfo.InvariantCulture, "drifting at {0:0.0} m/s", speed) : "still"));
        }
        Console.WriteLine("clipboard: " + GUIUtility.systemCopyBuffer);
        Console.WriteLine("last URL opened: " + Application.openedURL);
    }
}
