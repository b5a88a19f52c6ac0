/*
 * Checks two helpers: the Drifter, which moves a body toward a target, and ReflectionHelper's
 * member lookup, enum setting from text, overload choice and component-manager lookup.
 */
using System;
using RaftAdminMenu;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// The private property sits on the base class, so the lookup must search base types to find
    /// it.
    /// </summary>
    class Base
    {
        int hidden { get { return 7; } }
    }

    /// <summary>
    /// Probe has two overloads of Take, one with a default argument, and an enum property.
    /// </summary>
    class Probe : Base
    {
        public DayOfWeek Day { get; set; }
        public string Got;
        public void Take(int n) { Got = "int " + n; }
        public void Take(string s, int times = 2) { Got = s + " x" + times; }
    }

    [Fact]
    public void ADrifterMovesAKinematicBodyByItsPositionAndStopsWithin3mOrWhenItsTargetIsGone()
    {
        Play("");
        GameObject box = new GameObject("Box");
        box.transform.position = new Vector3(0f, 0f, 10f);
        box.AddComponent<Rigidbody>().isKinematic = true;
        Drifter d = box.AddComponent<Drifter>();
        d.target = World.Me.transform;
        d.speed = 5f;
        // At speed 5 from z = 10, the box is near 5 after 1 s. After the next second the Drifter
        // has removed itself, stopping the box between 2.8 and 3 m away.
        Engine.Run(1f);
        Assert.InRange(box.transform.position.z, 4.8f, 5.2f);
        Engine.Run(1f);
        Assert.True(d == null);
        Assert.InRange(box.transform.position.z, 2.8f, 3f);

        GameObject mark = new GameObject("Mark");
        mark.transform.position = new Vector3(0f, 0f, 50f);
        d = box.AddComponent<Drifter>();
        d.target = mark.transform;
        // Once its target is destroyed, the Drifter removes itself within 0.1 s.
        UnityEngine.Object.Destroy(mark);
        Engine.Run(0.1f);
        Assert.True(d == null);
    }

    [Fact]
    public void ReflectionHelperFindsBaseMembersSetsEnumsFromStringsAndCallsTheOverloadThatFits()
    {
        Play("");
        Probe p = new Probe();
        Assert.Equal(7, ReflectionHelper.Get(p, "hidden"));
        Assert.True(ReflectionHelper.SetMember(p, null, "Day", "Friday"));
        Assert.Equal(DayOfWeek.Friday, p.Day);
        object r;
        // A single string argument picks Take(string, int), which fills times with its default of
        // 2.
        Assert.True(ReflectionHelper.TryCall(p, null, "Take", out r, "rope"));
        Assert.Equal("rope x2", p.Got);
        // A lookup by type name returns the same object as the generic manager.
        Assert.Same(ComponentManager<Raft_Network>.Value, ReflectionHelper.GetComponentManagerValue("Raft_Network"));
    }
}
