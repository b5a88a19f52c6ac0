/*
 * Checks the ME and PLAYERS tabs: healing, god mode, creative mode and killing yourself, and
 * healing, killing and teleporting each listed player. Every check reads the stats, positions or
 * game mode of the two players World.Me and World.Other.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    static float Health(Network_Player p) { return p.Stats.stat_health.Value; }

    [Fact]
    public void HealMeRefillsHealthHungerAndThirst()
    {
        // After 60 damage, the heal puts health, hunger and thirst all back at 100.
        Play("key P", "click ME", "hurt 60", "click HEAL ME  (health, hunger, thirst)");
        Stats s = World.Me.Stats;
        Assert.Equal(new[] { 100f, 100f, 100f }, new[] { s.stat_health.Value, s.stat_hunger.Value, s.stat_thirst.Value });
        Assert.Equal("Healed.", Status);
    }

    [Fact]
    public void GodModeKeepsRefillingWithTheMenuClosed()
    {
        // God mode is turned on and the menu is closed with P. One second after 30 damage, health
        // is back at 100 while the menu stays closed.
        Play("key P", "click ME", "click GOD MODE: OFF  (click to turn on)", "wait 0.3", "key P", "hurt 30", "wait 1");
        Assert.False(Open);
        Assert.Equal(100f, Health(World.Me));
    }

    [Fact]
    public void CreativeModeShowsAndSwitchesTheGameMode()
    {
        // After one frame the button label switches to ON, and clicking it turns creative mode off
        // again.
        Play("key P", "click ME", "click CREATIVE MODE: OFF  (click to turn on)", "wait 0.02");
        Assert.Equal(GameMode.Creative, GameManager.GameMode);
        Assert.Contains("button: CREATIVE MODE: ON  (click to turn off)", Engine.Controls);
        Engine.Click("CREATIVE MODE: ON  (click to turn off)");
        Assert.Equal(GameMode.Normal, GameManager.GameMode);
        Assert.Equal("Creative mode OFF", Status);
    }

    [Fact]
    public void KillMe()
    {
        Play("key P", "click ME", "click KILL ME");
        Assert.Equal(0f, Health(World.Me));
        Assert.Equal("Killed.", Status);
    }

    [Fact]
    public void ThePlayersTabListsEveryoneAndActsOnEachButBringAndGoSkipYou()
    {
        // The local player's label carries "(you)", and buttons ending in #2 act on the second
        // row, Sam.
        Play("key P", "click PLAYERS", "wait 0.6");
        Assert.Contains("label: Alex  (you)", Engine.Controls);
        Assert.Contains("label: Sam", Engine.Controls);

        World.Other.Stats.stat_health.Value = 10f;
        Engine.Click("HEAL EVERYONE");
        Assert.Equal(100f, Health(World.Other));
        Engine.Click("Kill #2");
        Assert.Equal(0f, Health(World.Other));
        Engine.Click("Heal #2");
        Assert.Equal(100f, Health(World.Other));
        Assert.Equal("Healed Sam", Status);

        // The Bring and Go buttons on your own row move nobody: you stay at the origin and Sam
        // stays at (18, 0, 24).
        Engine.Click("Bring to me");
        Engine.Click("Go to");
        Assert.Equal(new Vector3(0f, 0f, 0f), World.Me.transform.position);
        Assert.Equal(new Vector3(18f, 0f, 24f), World.Other.transform.position);
        // Sam is put 2 m ahead of you and 0.5 m up, and his CharacterController is enabled
        // afterwards.
        Engine.Click("Bring to me #2");
        Assert.Equal(new Vector3(0f, 0.5f, 2f), World.Other.transform.position);
        Assert.True(World.Other.GetComponent<CharacterController>().enabled);
        // You land at Sam's x and z, 0.5 m above him.
        Engine.Click("Go to #2");
        Assert.Equal(new Vector3(0f, 1f, 2f), World.Me.transform.position);
        Assert.Equal("Teleported to Sam", Status);
    }
}
