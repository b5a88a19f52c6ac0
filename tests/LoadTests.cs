/*
 * Checks how the game starts: the loader starts the plugin, which writes its log and config file
 * and draws its button and banner. It also checks that a destroyed host object is made again, and
 * that settings edited in the config file are used at the next start.
 */
using System;
using System.IO;
using System.Linq;
using RaftAdminMenu;
using UnityEngine;
using Xunit;

public class LoadTests : GameTest
{
    [Fact]
    public void TheLoaderStartsThePluginWhichLogsAndShowsItsButtonAndBanner()
    {
        string log = Path.Combine(Plugins, "RaftAdminMenu.log");
        // Deleting the old log first means the check reads only what this start wrote.
        if (File.Exists(log)) File.Delete(log);
        string said = Play("");
        Assert.Contains("[Info: Raft Admin Menu] Raft Admin Menu 1.4.0 loaded.", said);
        Assert.Contains("Menu host object created.", File.ReadAllText(log));
        Assert.True(File.Exists(Cfg));
        // Right after start, only the menu button and the loaded banner are drawn.
        Assert.Equal(new[] { "button: ADMIN MENU  (P)", "label: Raft Admin Menu 1.4.0 is loaded - press P, F7 or Insert, or click the button." }, Engine.Controls);

        // Single also proves that exactly one menu exists.
        AdminMenu menu = (AdminMenu)Resources.FindObjectsOfTypeAll(typeof(AdminMenu)).Single();
        Assert.Equal(HideFlags.HideAndDontSave, menu.gameObject.hideFlags);
        // A destroyed host object is made again, with a menu that works.
        UnityEngine.Object.Destroy(menu.gameObject);
        // The destroy happens at the end of the frame: the old menu then compares equal to null,
        // yet one AdminMenu exists again.
        Engine.Run(0.1f);
        Assert.True(menu == null);
        Assert.Single(Resources.FindObjectsOfTypeAll(typeof(AdminMenu)));
        // After 25 s only the button is left, so the banner has gone, and P opens the new menu.
        Engine.Run(25f);
        Assert.Equal(new[] { "button: ADMIN MENU  (P)" }, Engine.Controls);
        Engine.Press(KeyCode.P);
        Assert.True(Open);
    }

    [Fact]
    public void SettingsEditedInTheFileAreUsedAtTheNextStartAndABadValueKeepsItsDefault()
    {
        Play("");
        string cfg = File.ReadAllText(Cfg);
        foreach (string s in new[] { "MenuKey = P", "ShowButton = True", "Distance = 18", "Spread = 8", "HeightOffset = 0.5", "DriftSpeed = 3" })
            Assert.Contains(s, cfg);

        // Every setting is changed, and "high" is not a number.
        File.WriteAllText(Cfg, cfg.Replace("MenuKey = P", "MenuKey = K").Replace("ShowButton = True", "ShowButton = False")
            .Replace("Distance = 18", "Distance = 40").Replace("Spread = 8", "Spread = 0").Replace("HeightOffset = 0.5", "HeightOffset = high")
            .Replace("DriftSpeed = 3", "DriftSpeed = 1"));
        // P no longer opens the menu and the button is hidden, but K opens it. The bad
        // HeightOffset stays 0.5 in the file.
        Play("key P");
        Assert.False(Open);
        Assert.DoesNotContain(Engine.Controls, c => c.StartsWith("button: ADMIN MENU"));
        Engine.Press(KeyCode.K);
        Assert.True(Open);
        Assert.Contains("HeightOffset = 0.5", File.ReadAllText(Cfg));

        // With Distance 40 and Spread 0, the single drop lands 39 to 44 m ahead on x = 0 at height
        // 0.5. With DriftSpeed 1, its speed is near 1 after 3 s.
        Play("key K", "click Rope #2", "click 1", "click SPAWN FLOATING TO ME", "wait 1");
        Transform drop = ((Component)UnityEngine.Object.FindObjectsOfType(typeof(PickupItem)).Single()).transform;
        Assert.InRange(drop.position.z, 39f, 44f);
        Assert.InRange(drop.position.x, -0.01f, 0.01f);
        Assert.Equal(0.5f, drop.position.y);
        Engine.Run(3f);
        Assert.InRange(drop.GetComponent<Rigidbody>().velocity.magnitude, 0.8f, 1.01f);
    }
}
