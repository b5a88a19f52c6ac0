/*
 * Checks the item tab: the loaded list and its filters, giving items to the inventory, spawning
 * drops that float in or land at the feet, and the guards that stop an action. Each test opens the
 * menu with Play and then drives it through Engine clicks, typing and waiting on the world Play
 * left. Results are read back from the drawn controls, the local player's inventory counts and the
 * PickupItem objects in the scene.
 */
using System.Linq;
using RaftAdminMenu;
using UnityEngine;
using Xunit;

public class ItemTests : GameTest
{
    /// <summary>
    /// Takes the buttons drawn after the Metal button and stops at the first control that is not a
    /// button, so it holds only the item rows.
    /// </summary>
    static string[] Listed { get { return Engine.Controls.SkipWhile(c => c != "button: Metal").Skip(1).TakeWhile(c => c.StartsWith("button: ")).ToArray(); } }

    /// <summary>
    /// Every PickupItem in the scene; the spawn tests count the drops and find them by this.
    /// </summary>
    static PickupItem[] Drops { get { return UnityEngine.Object.FindObjectsOfType(typeof(PickupItem)).Cast<PickupItem>().ToArray(); } }

    static int Count(string item)
    {
        int n;
        // TryGetValue leaves n at 0 for an item never given, so a missing entry reads as zero.
        World.Me.Inventory.counts.TryGetValue(item, out n);
        return n;
    }

    [Fact]
    public void TheListLoadsSortedAndFiltersByEitherNameCaseAside()
    {
        // The full list holds ten items, sorted by name from Bolt to Spear_Plank.
        Play("key P");
        Assert.Equal(new[] { "button: Bolt   (Metal bolt)", "button: Hammer   (Building hammer)", "button: Hook_Scrap   (Grappling hook)",
            "button: MetalIngot   (Metal ingot)", "button: Nail #2", "button: Plank #2", "button: Plastic #2", "button: Rope #2",
            "button: Scrap #2", "button: Spear_Plank   (Wooden spear)" }, Listed);
        Assert.Contains("label: 10 / 10 items", Engine.Controls);

        // The search also matches descriptions and ignores case: "GRAPPLING" finds only Hook_Scrap
        // through its description, Grappling hook.
        Play("key P", "type search GRAPPLING", "wait 0.02");
        Assert.Equal(new[] { "button: Hook_Scrap   (Grappling hook)" }, Listed);
        // Scrap narrows the list to the two names that contain it, and the count label reads 2 of
        // 10.
        Play("key P", "click Scrap", "wait 0.02");
        Assert.Equal(new[] { "button: Hook_Scrap   (Grappling hook)", "button: Scrap #2" }, Listed);
        Assert.Contains("label: 2 / 10 items", Engine.Controls);
        // ALL brings back every row, and picking an item still shows all ten rows plus its detail
        // label.
        Engine.Click("ALL");
        Engine.Click("Hammer   (Building hammer)");
        Assert.Equal(10, Listed.Length);
        Assert.Contains("label: Hammer  (Building hammer)", Engine.Controls);
        // Reload list clears the selection back to the prompt.
        Engine.Click("Reload list");
        Assert.Contains("label: (click an item on the left)", Engine.Controls);
    }

    [Fact]
    public void GiveAddsTheAmountWhichKeepsDigitsOnlyAndStaysWithin1And9999()
    {
        // "1a2" keeps only its digits, giving 12, and + raises that to 13.
        Play("key P", "click Rope #2", "type amount 1a2", "click +", "click Give to inventory");
        Assert.Contains("field amount: 13", Engine.Controls);
        Assert.Equal(13, Count("Rope"));
        Assert.Equal("Gave 13x Rope", Status);
        // An empty amount and a 0 each give one Rope, so the count goes from 13 to 15.
        foreach (string typed in new[] { "", "0" })
        {
            Engine.Type("amount", typed);
            Engine.Click("Give to inventory");
        }
        Assert.Equal(15, Count("Rope"));
        // 123456 is held to 9999, then the 25 preset minus one gives 24, which makes 15 + 9999 +
        // 24.
        Engine.Type("amount", "123456");
        Engine.Click("Give to inventory");
        Engine.Click("25");
        Engine.Click("-");
        Engine.Click("Give to inventory");
        Assert.Equal(15 + 9999 + 24, Count("Rope"));
    }

    [Fact]
    public void SpawnFloatingSplitsTheAmountIntoDropsThatDriftToWithin3m()
    {
        // 25 Rope become 12 drops, one of 3 and eleven of 2 (3 + 22 = 25). Each has a Drifter and
        // lies 8 to 22 m ahead after 3 s.
        Play("key P", "click Rope #2", "click 25", "click SPAWN FLOATING TO ME", "wait 3");
        Assert.Equal("Spawned 25x Rope in 12 drops. Floating toward you.", Status);
        Assert.Equal(new[] { 3 }.Concat(Enumerable.Repeat(2, 11)), Drops.Select(d => d.item.Amount));
        Assert.All(Drops, d => Assert.NotNull(d.GetComponent<Drifter>()));
        Assert.All(Drops, d => Assert.InRange(d.transform.position.z, 8f, 22f));
        // After 12 more seconds every Drifter has removed itself and every drop lies within 3 m of
        // the origin, where the local player stands.
        Engine.Run(12f);
        Assert.All(Drops, d => Assert.Null(d.GetComponent<Drifter>()));
        Assert.All(Drops, d => Assert.InRange(d.transform.position.magnitude, 0f, 3f));
    }

    [Fact]
    public void SpawnAtMyFeetDropsAheadOfYouWithNoDrifting()
    {
        // The 5 Rope become 5 drops, each 2 m ahead and 1.2 m up with no Drifter, and they are
        // still there after 2 s.
        Play("key P", "click Rope #2", "click 5", "click Spawn at my feet", "wait 2");
        Assert.Equal("Spawned 5x Rope in 5 drops.", Status);
        Assert.Equal(5, Drops.Length);
        Assert.All(Drops, d => Assert.Equal(new Vector3(0f, 1.2f, 2f), d.transform.position));
        Assert.All(Drops, d => Assert.Null(d.GetComponent<Drifter>()));
    }

    [Fact]
    public void GuardsStopWithNoItemNoHostOrNoPlayer()
    {
        Play("key P", "click Give to inventory");
        Assert.Equal("Select an item first.", Status);

        // Without host rights, giving is refused, and the floating spawn makes no drops even after
        // 3 s.
        Raft_Network.IsHost = false;
        Engine.Click("Rope #2");
        Engine.Click("Give to inventory");
        Assert.Equal("Only the host can use this.", Status);
        Engine.Click("SPAWN FLOATING TO ME");
        Engine.Run(3f);
        Assert.Empty(Drops);
        Assert.Equal(0, Count("Rope"));

        Raft_Network.IsHost = true;
        // Run lets both destroys take effect at the end of the frame, so the player lookup then
        // finds no one.
        UnityEngine.Object.Destroy(World.Me.gameObject);
        UnityEngine.Object.Destroy(World.Other.gameObject);
        Engine.Run(0.5f);
        Engine.Click("Give to inventory");
        Assert.Equal("Could not find your player. Be inside the game world, then see the INFO tab.", Status);
    }
}
