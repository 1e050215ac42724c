// Stand-in for the game Valheim (assembly_valheim): only the types and members the plugin calls and patches,
// and what a host needs to play the game's part. Not the game: no world, no rendering, no saving of its own.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public struct Vector2i
{
    public int x, y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public enum ItemType
        {
            None = 0, Material = 1, Consumable = 2, OneHandedWeapon = 3, Bow = 4, Shield = 5
        }

        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType = ItemType.Material;
        }

        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;
        public Vector2i m_gridPos;
        public int m_variant;
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_width;
    private readonly int m_height;

    public Inventory(int width, int height)
    {
        m_width = width;
        m_height = height;
    }

    public int GetWidth() => m_width;

    public int GetHeight() => m_height;

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    public ItemDrop.ItemData GetItemAt(int x, int y)
        => m_inventory.Find(item => item.m_gridPos.x == x && item.m_gridPos.y == y);
}

public class PlayerProfile
{
    private readonly string m_playerName;

    public PlayerProfile(string playerName) => m_playerName = playerName;

    public string GetName() => m_playerName;
}

public class Game
{
    public static Game instance;

    private readonly PlayerProfile m_playerProfile;

    public Game(PlayerProfile profile)
    {
        m_playerProfile = profile;
        instance = this;
    }

    public PlayerProfile GetPlayerProfile() => m_playerProfile;
}

public class Player
{
    public static Player m_localPlayer;

    private readonly Inventory m_inventory = new Inventory(8, 4);

    public Inventory GetInventory() => m_inventory;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned()
    {
    }
}

// One square element a slot, m_elementSpace pixels wide, laid out from the screen's corner.
public class InventoryGrid
{
    public class Element
    {
        public Vector2i Position { get; set; }
        public Button m_button;
    }

    public float m_elementSpace = 70f;

    private readonly List<Element> m_elements = new List<Element>();
    private Inventory m_inventory;

    public Inventory GetInventory() => m_inventory;

    // The screen point in the middle of slot x,y, where a host puts the mouse to hover it.
    public Vector3 GetSlotCenter(int x, int y) => new Vector3((x + 0.5f) * m_elementSpace, (y + 0.5f) * m_elementSpace);

    public void UpdateInventory(Inventory inventory, Player player)
    {
        m_inventory = inventory;
        UpdateGui(player);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateGui(Player player)
    {
        // Only builds the elements when their count is off; the game's UpdateGui also refreshes
        // each element from its item on every call.
        if (m_elements.Count == m_inventory.GetWidth() * m_inventory.GetHeight()) return;

        m_elements.Clear();
        for (int y = 0; y < m_inventory.GetHeight(); y++)
            for (int x = 0; x < m_inventory.GetWidth(); x++)
            {
                var go = new GameObject($"Element {x},{y}");
                var rect = go.AddComponent<RectTransform>();
                rect.position = GetSlotCenter(x, y);
                rect.sizeDelta = new Vector2(m_elementSpace, m_elementSpace);
                m_elements.Add(new Element { Position = new Vector2i(x, y), m_button = go.AddComponent<Button>() });
            }
    }
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui m_instance;

    public InventoryGrid m_playerGrid = new InventoryGrid();

    private bool m_visible;

    private void Awake() => m_instance = this;

    public static bool IsVisible() => m_instance != null && m_instance.m_visible;

    public void Show() => m_visible = true;

    public void Hide() => m_visible = false;

    // Once a frame: while shown, refreshes the local player's grid, as the game does.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (IsVisible() && Player.m_localPlayer != null)
            m_playerGrid.UpdateInventory(Player.m_localPlayer.GetInventory(), Player.m_localPlayer);
    }
}
