using System.IO;
using UnityEngine;
using Xunit;

public class LoadTests : GameTest
{
    const string Window = "label: RAFT ADMIN MENU   v1.4.0";

    [Fact]
    public void SettingsAreWrittenAndAnEditedMenuKeyOpensTheMenuAtTheNextStart()
    {
        Play("");
        string cfg = File.ReadAllText(Cfg);
        foreach (string s in new[] { "MenuKey = P", "ShowButton = True", "Distance = 18", "Spread = 8", "HeightOffset = 0.5", "DriftSpeed = 3" })
            Assert.Contains(s, cfg);

        File.WriteAllText(Cfg, cfg.Replace("MenuKey = P", "MenuKey = K"));
        Play("key P");
        Assert.DoesNotContain(Window, Engine.Controls);
        Assert.Contains("button: ADMIN MENU  (K)", Engine.Controls);
        Engine.Press(KeyCode.K);
        Assert.Contains(Window, Engine.Controls);
    }
}
