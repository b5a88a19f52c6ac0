// Stand-in for the game (Assembly-CSharp.dll): the types the plugin reaches by name, in no
// namespace, on a small world of two players on the water. No game server, network or
// survival logic runs here: the types hold the state that the plugin reads and sets.
using System.Collections.Generic;
using UnityEngine;

public class ComponentManager<T>
{
    public static T Value;
}

public class Raft_Network : MonoBehaviour
{
    public static bool IsHost = true;
    internal Network_Player local;

    public Network_Player GetLocalPlayer() { return local; }
}

public class Player
{
    public static Network_Player LocalPlayer;
}

public class CharacterSettings
{
    public string Name;
}

public class Stat
{
    public float Value, Max;

    public Stat(float max) { Value = Max = max; }

    public void SetToMaxValue() { Value = Max; }
}

public class Stats
{
    public Stat stat_health = new Stat(100f), stat_hunger = new Stat(100f), stat_thirst = new Stat(100f);
}

public class Inventory
{
    public readonly SortedDictionary<string, int> counts = new SortedDictionary<string, int>();

    public void AddItem(string uniqueName, int amount)
    {
        int n;
        counts.TryGetValue(uniqueName, out n);
        counts[uniqueName] = n + amount;
    }
}

public class Network_Player : MonoBehaviour
{
    public bool IsLocalPlayer;
    public Stats Stats = new Stats();
    public Inventory Inventory = new Inventory();
    public CharacterSettings characterSettings = new CharacterSettings();

    public void Kill() { Stats.stat_health.Value = 0f; }
}

public class ItemInventorySettings
{
    public string DisplayName;
}

public class Item_Base
{
    public string UniqueName;
    public int MaxUses;
    public ItemInventorySettings settings_Inventory = new ItemInventorySettings();
}

public class ItemInstance
{
    public Item_Base baseItem;
    public int Amount, Uses;

    public ItemInstance(Item_Base item, int amount, int uses) { baseItem = item; Amount = amount; Uses = uses; }
}

public static class ItemManager
{
    internal static readonly List<Item_Base> items = new List<Item_Base>();

    public static List<Item_Base> GetAllItems() { return items; }
}

// What floats on the water until someone picks it up.
public class PickupItem : MonoBehaviour
{
    public ItemInstance item;
}

public static class Helper
{
    public static void DropItem(ItemInstance item, Vector3 position, Vector3 direction)
    {
        GameObject go = new GameObject("Pickup_" + item.baseItem.UniqueName);
        go.transform.position = position;
        go.transform.forward = direction;
        go.AddComponent<Collider>();
        // The water slows what floats in it.
        go.AddComponent<Rigidbody>().drag = 2f;
        go.AddComponent<PickupItem>().item = item;
    }

    public static void SetCursorVisibleAndLockState(bool visible, CursorLockMode mode)
    {
        Cursor.visible = visible;
        Cursor.lockState = mode;
    }
}

public enum GameMode { Normal, Creative }

public class GameManager
{
    public static GameMode GameMode;
}

public static class World
{
    public static Network_Player Me, Other;
    public static GameObject Crosshair;

    // Your player at the origin facing +z, another 30 m away, the HUD, and the item list.
    public static void Create()
    {
        Raft_Network net = new GameObject("Network").AddComponent<Raft_Network>();
        ComponentManager<Raft_Network>.Value = net;
        Raft_Network.IsHost = true;
        Me = NewPlayer("Alex", new Vector3(0f, 0f, 0f));
        Me.IsLocalPlayer = true;
        Other = NewPlayer("Sam", new Vector3(18f, 0f, 24f));
        net.local = Me;
        Player.LocalPlayer = Me;
        Crosshair = new GameObject("Crosshair");
        GameManager.GameMode = GameMode.Normal;
        // The game locks and hides the cursor while you play.
        Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);

        ItemManager.items.Clear();
        AddItem("Plank", "Plank", 1);
        AddItem("Rope", "Rope", 1);
        AddItem("Plastic", "Plastic", 1);
        AddItem("Scrap", "Scrap", 1);
        AddItem("Nail", "Nail", 1);
        AddItem("MetalIngot", "Metal ingot", 1);
        AddItem("Hook_Scrap", "Grappling hook", 40);
        AddItem("Bolt", "Metal bolt", 1);
        AddItem("Hammer", "Building hammer", 100);
        AddItem("Spear_Plank", "Wooden spear", 30);
    }

    static void AddItem(string uniqueName, string displayName, int maxUses)
    {
        Item_Base it = new Item_Base();
        it.UniqueName = uniqueName;
        it.settings_Inventory.DisplayName = displayName;
        it.MaxUses = maxUses;
        ItemManager.items.Add(it);
    }

    static Network_Player NewPlayer(string name, Vector3 pos)
    {
        GameObject go = new GameObject("Player_" + name);
        go.transform.position = pos;
        go.AddComponent<CharacterController>();
        Network_Player p = go.AddComponent<Network_Player>();
        p.characterSettings.Name = name;
        return p;
    }
}
