// Stand-in for the game's screens and HUD: messages, inventory grid, hotkey bar, crafting panel,
// the console and chat, and the menus that MaxAxe asks about. Plain stand-in: text output only.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }

    public static MessageHud instance;

    private void Awake()
    {
        instance = this;
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        string shown = Localization.instance.Localize(text);
        // This stub only logs the localized text with an " xN" suffix when the amount is above 1,
        // unlike the game's HUD, which shows the message and icon on screen.
        Debug.Log($"[Message {type}] {shown}{(amount > 1 ? " x" + amount : "")}");
    }
}

public class UITooltip : MonoBehaviour
{
    public string m_text = "";
}

/// <summary>The inventory screen's grid: one element per slot with the stack's amount text.</summary>
public class InventoryGrid : MonoBehaviour
{
    public class Element
    {
        public Vector2i m_pos;
        public GameObject m_go;
        public Text m_amount;
    }

    private Inventory m_inventory;
    private List<Element> m_elements = new List<Element>();

    public List<Element> GetElements() { return m_elements; }

    public void UpdateInventory(Inventory inventory, Player player, ItemDrop.ItemData dragItem)
    {
        m_inventory = inventory;
        UpdateGui(player, dragItem);
    }

    private void UpdateGui(Player player, ItemDrop.ItemData dragItem)
    {
        if (m_elements.Count != m_inventory.GetWidth() * m_inventory.GetHeight())
        {
            foreach (Element old in m_elements) Destroy(old.m_go);
            m_elements.Clear();
            for (int y = 0; y < m_inventory.GetHeight(); y++)
            {
                for (int x = 0; x < m_inventory.GetWidth(); x++)
                {
                    GameObject go = new GameObject($"slot {x} {y}");
                    go.transform.SetParent(transform, false);
                    GameObject amount = new GameObject("amount");
                    amount.transform.SetParent(go.transform, false);
                    m_elements.Add(new Element { m_pos = new Vector2i(x, y), m_go = go, m_amount = amount.AddComponent<Text>() });
                }
            }
        }
        foreach (Element element in m_elements)
        {
            ItemDrop.ItemData item = m_inventory.GetItemAt(element.m_pos.x, element.m_pos.y);
            element.m_amount.text = item != null && item.m_shared.m_maxStackSize > 1 ? $"{item.m_stack}/{item.m_shared.m_maxStackSize}" : "";
        }
    }

    /// <summary>Drops a dragged item on a slot of this grid's inventory.</summary>
    public bool DropItem(Inventory fromInventory, ItemDrop.ItemData item, int amount, Vector2i pos)
    {
        ItemDrop.ItemData target = m_inventory.GetItemAt(pos.x, pos.y);
        if (target == item) return true;
        if (target != null && (target.m_shared.m_name != item.m_shared.m_name || target.m_quality != item.m_quality))
        {
            return false;
        }
        return m_inventory.MoveItemToThis(fromInventory, item, amount, pos.x, pos.y);
    }
}

/// <summary>The hotkey bar: the first row of the inventory with amount texts.</summary>
public class HotkeyBar : MonoBehaviour
{
    public class ElementData
    {
        public GameObject m_go;
        public Text m_amount;
    }

    private List<ElementData> m_elements = new List<ElementData>();

    public List<ElementData> GetElements() { return m_elements; }

    /// <summary>Follows the local player's inventory each frame, as the game's bar does.</summary>
    private void Update()
    {
        if (Player.m_localPlayer != null) UpdateIcons(Player.m_localPlayer);
    }

    private void UpdateIcons(Player player)
    {
        Inventory inventory = player.GetInventory();
        while (m_elements.Count < inventory.GetWidth())
        {
            GameObject go = new GameObject("hotkey " + m_elements.Count);
            go.transform.SetParent(transform, false);
            GameObject amount = new GameObject("amount");
            amount.transform.SetParent(go.transform, false);
            m_elements.Add(new ElementData { m_go = go, m_amount = amount.AddComponent<Text>() });
        }
        for (int x = 0; x < m_elements.Count; x++)
        {
            ItemDrop.ItemData item = inventory.GetItemAt(x, 0);
            m_elements[x].m_amount.text = item != null && item.m_shared.m_maxStackSize > 1 ? $"{item.m_stack}/{item.m_shared.m_maxStackSize}" : "";
        }
    }

    public void Refresh(Player player) { UpdateIcons(player); }
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class Piece : MonoBehaviour
{
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;

        public int GetAmount(int qualityLevel) { return qualityLevel <= 1 ? m_amount : (qualityLevel - 1) * m_amountPerLevel; }
    }
}

/// <summary>The crafting panel: the selected recipe or upgrade and its craft button.</summary>
public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    public Button m_craftButton;
    public Text m_itemCraftType;
    public InventoryGrid m_playerGrid;
    private KeyValuePair<Recipe, ItemDrop.ItemData> m_selectedRecipe;
    private bool m_visible;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Keeps the player grid current each frame, as the game does while the inventory is open (the
    /// stand-in's screen is never reported open, so keys stay free).
    /// </summary>
    private void Update()
    {
        Player player = Player.m_localPlayer;
        if (player != null) m_playerGrid.UpdateInventory(player.GetInventory(), player, null);
    }

    public static bool IsVisible() { return instance != null && instance.m_visible; }

    /// <summary>Selects a recipe; with an item, that item's upgrade.</summary>
    public void SetRecipe(Recipe recipe, ItemDrop.ItemData item)
    {
        m_selectedRecipe = new KeyValuePair<Recipe, ItemDrop.ItemData>(recipe, item);
    }

    private void UpdateRecipe(Player player, float dt)
    {
        Recipe recipe = m_selectedRecipe.Key;
        ItemDrop.ItemData item = m_selectedRecipe.Value;
        m_craftButton.gameObject.SetActive(recipe != null);
        if (recipe == null) return;
        // This stub only checks quality against the maximum; the game also checks materials and
        // the crafting station before allowing a craft or upgrade.
        bool canUpgrade = item == null || item.m_quality < item.m_shared.m_maxQuality;
        m_itemCraftType.gameObject.SetActive(true);
        m_itemCraftType.text = item == null ? "Craft" : canUpgrade ? "Upgrade to quality " + (item.m_quality + 1) : "Max quality";
        m_craftButton.interactable = canUpgrade;
        m_craftButton.GetComponent<UITooltip>().m_text = canUpgrade ? "" : "Max quality";
    }

    public void Refresh(Player player) { UpdateRecipe(player, Time.deltaTime); }
}

/// <summary>The game's console: runs the typed line.</summary>
public class Terminal : MonoBehaviour
{
    public void TryRunCommand(string text, bool silentFail = false, bool skipAllowedCheck = false)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        // This stub runs no command and reports every line that isn't blank as unknown, unlike the
        // game's console.
        Debug.Log("Console: unknown command '" + text + "'");
    }
}

public class Console : Terminal
{
    public static Console instance;
    private bool m_visible;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// m_visible is never set, so this stub's console never reports itself open.
    /// </summary>
    public static bool IsVisible() { return instance != null && instance.m_visible; }
}

public class Chat : Terminal
{
    public static Chat instance;
    private bool m_focus;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// m_focus is never set, so chat never has focus in this stub.
    /// </summary>
    public bool HasFocus() { return m_focus; }
}

public class TextViewer : MonoBehaviour
{
    public static TextViewer instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Always false in this stub, as are the menu, free-fly, minimap, text input and store checks
    /// below, whatever is on screen.
    /// </summary>
    public bool IsVisible() { return false; }
}

public static class Menu
{
    public static bool IsVisible() { return false; }
}

public static class GameCamera
{
    public static bool InFreeFly() { return false; }
}

public static class Minimap
{
    public static bool IsOpen() { return false; }
}

public static class TextInput
{
    public static bool IsVisible() { return false; }
}

public static class StoreGui
{
    public static bool IsVisible() { return false; }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public float m_waterLevel = 30f;
    private int m_solidRayMask;

    private void Awake()
    {
        instance = this;
        m_solidRayMask = LayerMask.GetMask("Default", "terrain");
    }
}
