// Example host: plays BepInEx's part (loads the plugin) and the game's part (a profile, a player, the inventory),
// then reads one frame a line from standard input: "X Y [KEY]", the mouse over slot X,Y and KEY pressed.
using System;
using System.Text.RegularExpressions;
using ShieldRestyler;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Adding the component sends it Awake, as a load by BepInEx would, so the plugin starts
        // before any game object below exists.
        var plugin = new GameObject("BepInEx_Manager").AddComponent<ShieldRestylerPlugin>();

        // The constructor sets Game.instance. The first argument is the character's name and
        // defaults to "Player".
        new Game(new PlayerProfile(args.Length > 0 ? args[0] : "Player"));
        var player = Player.m_localPlayer = new Player();
        for (int i = 1; i < args.Length; i++)
        {
            // Each further argument becomes an item in row 0, column i-1. For example, "Ragnar
            // ShieldWood Club" puts ShieldWood at 0,0 and Club at 1,0.
            var item = new ItemDrop.ItemData { m_dropPrefab = new GameObject(args[i]), m_gridPos = new Vector2i(i - 1, 0) };
            // The regex puts an underscore before every capital except the first, then lowercases,
            // so "ShieldWood" gives "$item_shield_wood".
            item.m_shared.m_name = "$item_" + Regex.Replace(args[i], "(?<!^)([A-Z])", "_$1").ToLowerInvariant();
            item.m_shared.m_itemType = args[i].StartsWith("Shield")
                ? ItemDrop.ItemData.ItemType.Shield
                : ItemDrop.ItemData.ItemType.OneHandedWeapon;
            player.GetInventory().GetAllItems().Add(item);
        }
        // Called only after every item is in the inventory, so whatever runs on spawn sees all of
        // them.
        player.OnSpawned();
        PrintItems(player, "spawned");

        var gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
        gui.Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) continue;
            // A line with fewer than two fields is skipped. With the default spacing of 70, "1 0"
            // puts the mouse at 105,35, the centre of slot 1,0.
            Input.mousePosition = gui.m_playerGrid.GetSlotCenter(int.Parse(parts[0]), int.Parse(parts[1]));
            // The key name is matched case-sensitively, and an unknown name throws. A line with no
            // key gives a frame with no key pressed.
            Input.BeginFrame(parts.Length > 2 ? new[] { Enum.Parse<KeyCode>(parts[2]) } : new KeyCode[0]);
            // This reaches InventoryGui's private Update, which refreshes the grid only while the
            // GUI is shown.
            gui.gameObject.SendMessage("Update");
        }

        // Destroy sends the plugin OnDestroy before the final listing.
        UnityEngine.Object.Destroy(plugin);
        PrintItems(player, "at the end");
    }

    private static void PrintItems(Player player, string when)
    {
        foreach (var item in player.GetInventory().GetAllItems())
            Console.WriteLine($"{when}: {item.m_dropPrefab.name} at {item.m_gridPos.x},{item.m_gridPos.y} variant {item.m_variant}");
    }
}
