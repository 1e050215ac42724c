using System;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;
using Xunit;
using ItemType = ItemDrop.ItemData.ItemType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShieldRestyler.Tests
{
    // Loads the plugin as BepInEx does and plays the game's part through the stand-ins.
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test run its own folder under the temp path.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "ShieldRestylerTests-" + Guid.NewGuid());
        private static readonly string PluginCfg = Path.Combine(Root, ShieldRestylerPlugin.PluginGUID + ".cfg");

        private ShieldRestylerPlugin _plugin;
        private InventoryGui _gui;

        /// <summary>
        /// Must run before any Load, because the BaseUnityPlugin constructor reads Paths.ConfigPath
        /// to place the plugin's cfg.
        /// </summary>
        static PluginTests() => Paths.ConfigPath = Root;

        public PluginTests()
        {
            // xUnit builds a new instance for each test, so this wipes the config and save files
            // an earlier test wrote.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            Directory.CreateDirectory(Root);
        }

        /// <summary>
        /// xUnit calls this after each test, which unloads a plugin the test left loaded.
        /// </summary>
        public void Dispose() => Unload();

        private void Load() => _plugin = new GameObject("BepInEx_Manager").AddComponent<ShieldRestylerPlugin>();

        private void Unload()
        {
            if (_plugin != null) UnityEngine.Object.Destroy(_plugin);
            _plugin = null;
        }

        private static ItemDrop.ItemData Item(string prefab, int x, ItemType type = ItemType.Shield, string sharedName = "")
        {
            // A null prefab gives a shield that can be known only by its shared name.
            var item = new ItemDrop.ItemData { m_dropPrefab = prefab == null ? null : new GameObject(prefab), m_gridPos = new Vector2i(x, 0) };
            item.m_shared.m_name = sharedName;
            item.m_shared.m_itemType = type;
            return item;
        }

        private void Spawn(string character, params ItemDrop.ItemData[] items)
        {
            new Game(new PlayerProfile(character));
            Player.m_localPlayer = new Player();
            Player.m_localPlayer.GetInventory().GetAllItems().AddRange(items);
            Player.m_localPlayer.OnSpawned();
            // A new GUI each spawn: its Awake sets the static m_instance, so the newest one is the
            // one that is visible.
            _gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
            _gui.Show();
        }

        private void Press(int x, int y, KeyCode key = KeyCode.BackQuote)
        {
            // Slot 0,0 gives 35,35 and slot 2,0 gives 175,35.
            Input.mousePosition = _gui.m_playerGrid.GetSlotCenter(x, y);
            // Exactly one key is down in the frame. BackQuote is the default that the plugin
            // writes to its cfg.
            Input.BeginFrame(key);
            _gui.gameObject.SendMessage("Update");
        }

        [Fact]
        public void Load_WritesDefaultKey_AndTheConfiguredKeyCycles()
        {
            Load();
            Assert.Contains("OpenStylerKey = BackQuote", File.ReadAllLines(PluginCfg));
            Unload();

            // Rewrites the cfg so the next Bind finds F instead of writing the default.
            File.WriteAllLines(PluginCfg, new[] { "[General]", "OpenStylerKey = F" });
            Load();
            var shield = Item("ShieldWood", 0);
            Spawn("Ragnar", shield);
            // The old default key no longer cycles once F is configured.
            Press(0, 0, KeyCode.BackQuote);
            Assert.Equal(0, shield.m_variant);
            Press(0, 0, KeyCode.F);
            Assert.Equal(1, shield.m_variant);
        }

        [Fact]
        public void Hover_OnlyTheShieldUnderTheMouseWhileTheInventoryIsShown()
        {
            Load();
            var shield = Item("ShieldWood", 0);
            var club = Item("Club", 1, ItemType.OneHandedWeapon);
            Spawn("Ragnar", shield, club);

            // Hovers the club and then an empty slot. Neither press changes anything.
            Press(1, 0);
            Press(2, 0);
            Assert.Equal(0, shield.m_variant);
            Assert.Equal(0, club.m_variant);

            Press(0, 0);
            // Hidden, IsVisible is false, so the second press leaves the variant at 1.
            _gui.Hide();
            Press(0, 0);
            Assert.Equal(1, shield.m_variant);
        }

        [Fact]
        public void Cycle_WrapsAfterTheLastStyle_SkipsUnknownPrefabs_AndNamesPrefablessShields()
        {
            Load();
            var wood = Item("ShieldWood", 0);
            var unknown = Item("ShieldDverger", 1);
            unknown.m_variant = 2;
            var prefabless = Item(null, 2, sharedName: "$item_shield_wood");
            Spawn("Ragnar", wood, unknown, prefabless);

            // Select is lazy: ToArray performs the four presses in order. The sequence 1, 2, 3, 0
            // shows ShieldWood has four styles and wraps back to 0.
            var seen = Enumerable.Range(0, 4).Select(_ => { Press(0, 0); return wood.m_variant; });
            Assert.Equal(new[] { 1, 2, 3, 0 }, seen.ToArray());
            Press(1, 0);
            // A prefab the plugin has no styles for keeps its variant of 2.
            Assert.Equal(2, unknown.m_variant);
            Press(2, 0);
            // Found through its shared name, the prefabless shield cycles like ShieldWood.
            Assert.Equal(1, prefabless.m_variant);
        }

        [Fact]
        public void Save_WritesOneLineASlot_AndSpawningRestoresThatCharactersChoices()
        {
            Load();
            Spawn("Ragnar", Item("ShieldWood", 0), Item("ShieldIron", 1), Item(null, 2, sharedName: "$item_shield_wood"));
            Press(0, 0);
            Press(0, 0);
            Press(1, 0);
            Press(2, 0);
            var saved = Path.Combine(Root, "ShieldRestyler", "Ragnar.cfg");
            // Each line is name_x_y=variant, where the name is the prefab's name or the shared
            // name. Lines are sorted ordinally because file order isn't asserted, and "$" sorts
            // before letters.
            Assert.Equal(new[] { "$item_shield_wood_2_0=1", "ShieldIron_1_0=1", "ShieldWood_0_0=2" }, File.ReadAllLines(saved).OrderBy(l => l, StringComparer.Ordinal));

            var wood = Item("ShieldWood", 0);
            var iron = Item("ShieldIron", 1);
            var prefabless = Item(null, 2, sharedName: "$item_shield_wood");
            var neverCycled = Item("ShieldWood", 3);
            neverCycled.m_variant = 2;
            Spawn("Ragnar", wood, iron, prefabless, neverCycled);
            // A new spawn as Ragnar restores the saved variants. The ShieldWood at 3,0 has no
            // saved line, so it keeps its 2.
            Assert.Equal((2, 1, 1, 2), (wood.m_variant, iron.m_variant, prefabless.m_variant, neverCycled.m_variant));

            wood = Item("ShieldWood", 0);
            iron = Item("ShieldIron", 1);
            Spawn("Astrid", wood, iron);
            // Astrid has no save file, so fresh items stay at 0.
            Assert.Equal((0, 0), (wood.m_variant, iron.m_variant));

            // Only ShieldWood_0_0=3 is expected to take effect. The blank, malformed and
            // non-numeric lines change nothing.
            File.WriteAllLines(Path.Combine(Root, "ShieldRestyler", "Bjorn.cfg"),
                new[] { "", "   ", "garbage", "ShieldIron_1_0=x", "a=b=3", "ShieldWood_0_0=3" });
            Spawn("Bjorn", wood, iron);
            Assert.Equal((3, 0), (wood.m_variant, iron.m_variant));
        }

        [Fact]
        public void Unload_TheKeyNoLongerCycles()
        {
            Load();
            var shield = Item("ShieldWood", 0);
            Spawn("Ragnar", shield);
            Unload();
            // After unloading, the key press leaves the variant at 0.
            Press(0, 0);
            Assert.Equal(0, shield.m_variant);
        }
    }
}
