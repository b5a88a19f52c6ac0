/*
 * Checks opening and closing the menu with P, F7, Insert, its button and X, with the cursor and
 * crosshair following each change. It also checks that the menu key is ignored while a field has
 * the focus, and checks the INFO tab's diagnostics, clipboard copy and log-folder link.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void EachWayOpensAndClosesAndTheCursorAndCrosshairFollow()
    {
        // Update and OnGUI both see the one press, and it toggles once.
        Play("key P");
        Assert.True(Open);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Assert.False(World.Crosshair.activeSelf);

        // Closing with X locks and hides the cursor and shows the crosshair again.
        Play("key P", "wait 0.3", "click X", "wait 0.02");
        Assert.False(Open);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.True(World.Crosshair.activeSelf);

        Play("key F7");
        Assert.True(Open);
        Play("click ADMIN MENU  (P)", "wait 0.3", "key Insert");
        Assert.False(Open);
    }

    [Fact]
    public void TheMenuKeyIsIgnoredWhileAFieldHasTheFocusButF7StillToggles()
    {
        // While the search field has the focus, typing "p" and pressing P leave the menu open.
        Play("key P", "type search p", "wait 0.3", "key P");
        Assert.True(Open);
        Engine.Press(KeyCode.F7);
        Assert.False(Open);
        // Closing takes the focus off the field.
        Engine.Run(0.3f);
        Engine.Press(KeyCode.P);
        Assert.True(Open);
    }

    [Fact]
    public void InfoShowsTheDiagnosticsCopiesThemAndOpensTheLogFolder()
    {
        // The copied text matches a drawn label. It starts with the version, key, world state and
        // how the local player was found.
        Play("key P", "click INFO", "click Copy diagnostics", "click Open log folder");
        string diag = GUIUtility.systemCopyBuffer;
        Assert.Contains("label: " + diag, Engine.Controls);
        Assert.StartsWith("Raft Admin Menu 1.4.0\nUnity stand-in   key=P\nIn world: True   Host: True   Items: 10\nLocal player: FOUND via Raft_Network.GetLocalPlayer()\n", diag.Replace("\r", ""));
        Assert.Contains("  ItemInstance: OK", diag);
        Assert.Equal("Copied to clipboard - paste it into the chat.", Status);
        // Open log folder opens a file URL to the desktop folder.
        Assert.Equal("file://" + Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Application.openedURL);
    }
}
