// Stand-in for the game's Inventory: a grid of item stacks with adding, merging up to the stack
// size, moving, removing, and saving/loading. Plain stand-in, no mod rules.
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
    private string m_name;
    private Sprite m_bkg;
    private List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private int m_width;
    private int m_height;

    public Inventory(string name, Sprite bkg, int w, int h)
    {
        m_name = name;
        m_bkg = bkg;
        m_width = w;
        m_height = h;
    }

    public string GetName() { return m_name; }

    public int GetWidth() { return m_width; }

    public int GetHeight() { return m_height; }

    public List<ItemDrop.ItemData> GetAllItems() { return m_inventory; }

    public void GetAllItems(ItemDrop.ItemData.ItemType type, List<ItemDrop.ItemData> items)
    {
        items.AddRange(m_inventory.FindAll(x => x.m_shared.m_itemType == type));
    }

    public List<ItemDrop.ItemData> GetEquipedtems() { return m_inventory.FindAll(x => x.m_equiped); }

    public bool ContainsItem(ItemDrop.ItemData item) { return m_inventory.Contains(item); }

    public ItemDrop.ItemData GetItemAt(int x, int y) { return m_inventory.Find(i => i.m_gridPos.x == x && i.m_gridPos.y == y); }

    public bool HaveEmptySlot() { return m_inventory.Count < m_width * m_height; }

    private Vector2i FindEmptySlot(bool topFirst)
    {
        for (int y = topFirst ? 0 : m_height - 1; topFirst ? y < m_height : y >= 0; y += topFirst ? 1 : -1)
        {
            for (int x = 0; x < m_width; x++)
            {
                if (GetItemAt(x, y) == null) return new Vector2i(x, y);
            }
        }
        return new Vector2i(-1, -1);
    }

    public bool CanAddItem(ItemDrop.ItemData item)
    {
        int room = 0;
        foreach (ItemDrop.ItemData i in m_inventory)
        {
            if (i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality) room += Mathf.Max(0, i.m_shared.m_maxStackSize - i.m_stack);
        }
        room += (m_width * m_height - m_inventory.Count) * item.m_shared.m_maxStackSize;
        return room >= item.m_stack;
    }

    /// <summary>
    /// Adds the stack: first onto stacks of the same item with room, then the rest into one empty
    /// slot; false when there is none.
    /// </summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        foreach (ItemDrop.ItemData stack in new List<ItemDrop.ItemData>(m_inventory))
        {
            if (item.m_stack <= 0) break;
            if (stack.m_shared.m_name != item.m_shared.m_name || stack.m_quality != item.m_quality) continue;
            AddItem(item, Mathf.Min(item.m_stack, stack.m_shared.m_maxStackSize - stack.m_stack), stack.m_gridPos.x, stack.m_gridPos.y);
        }
        Vector2i slot = FindEmptySlot(true);
        return item.m_stack <= 0 || AddItem(item, item.m_stack, slot.x, slot.y);
    }

    /// <summary>
    /// Moves amount from the item's stack to a slot: a new stack there, or onto the same item with
    /// room.
    /// </summary>
    public bool AddItem(ItemDrop.ItemData item, int amount, int x, int y)
    {
        amount = Mathf.Min(amount, item.m_stack);
        if (x < 0 || y < 0 || x >= m_width || y >= m_height || amount <= 0) return false;
        ItemDrop.ItemData target = GetItemAt(x, y);
        if (target != null)
        {
            if (target == item || target.m_shared.m_name != item.m_shared.m_name || target.m_quality != item.m_quality) return false;
            if (target.m_stack + amount > target.m_shared.m_maxStackSize) return false;
            target.m_stack += amount;
        }
        else
        {
            ItemDrop.ItemData copy = item.Clone();
            copy.m_stack = amount;
            copy.m_gridPos = new Vector2i(x, y);
            m_inventory.Add(copy);
        }
        item.m_stack -= amount;
        Changed();
        return true;
    }

    /// <summary>Adds a saved item by its prefab name; the stack is held to the item's stack size.</summary>
    public ItemDrop.ItemData AddItem(string name, int stack, float durability, Vector2i pos, bool equiped, int quality, int variant,
        long crafterID, string crafterName, Dictionary<string, string> customData)
    {
        GameObject prefab = ObjectDB.instance.GetItemPrefab(name);
        if (prefab == null) return null;
        ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_dropPrefab = prefab;
        item.m_stack = Mathf.Min(stack, item.m_shared.m_maxStackSize);
        item.m_durability = durability;
        item.m_equiped = equiped;
        item.m_quality = quality;
        item.m_variant = variant;
        item.m_crafterID = crafterID;
        item.m_crafterName = crafterName;
        item.m_customData = customData ?? new Dictionary<string, string>();
        return AddItem(item, item.m_stack, pos.x, pos.y) ? GetItemAt(pos.x, pos.y) : null;
    }

    /// <summary>Moves a whole item from another inventory into this one.</summary>
    public void MoveItemToThis(Inventory fromInventory, ItemDrop.ItemData item)
    {
        AddItem(item);
        if (item.m_stack <= 0) fromInventory.RemoveItem(item);
    }

    /// <summary>Moves amount of an item to a slot of this inventory.</summary>
    public bool MoveItemToThis(Inventory fromInventory, ItemDrop.ItemData item, int amount, int x, int y)
    {
        if (!AddItem(item, amount, x, y)) return false;
        if (item.m_stack <= 0) fromInventory.RemoveItem(item);
        return true;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Remove(item)) return false;
        Changed();
        return true;
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        if (!m_inventory.Contains(item)) return false;
        item.m_stack -= Mathf.Min(amount, item.m_stack);
        if (item.m_stack <= 0) m_inventory.Remove(item);
        Changed();
        return true;
    }

    public void RemoveItem(string name, int amount, int itemQuality = -1)
    {
        foreach (ItemDrop.ItemData item in new List<ItemDrop.ItemData>(m_inventory))
        {
            if (amount <= 0) break;
            if (item.m_shared.m_name != name || (itemQuality >= 0 && item.m_quality != itemQuality)) continue;
            int n = Mathf.Min(amount, item.m_stack);
            RemoveItem(item, n);
            amount -= n;
        }
    }

    /// <summary>
    /// This is empty in this stub, unlike the game's Changed, which recalculates total weight and
    /// calls the inventory's change callback, so nothing is told when the inventory changes.
    /// </summary>
    private void Changed()
    {
    }

    /// <summary>
    /// The stream begins directly with the item count and has no version number, unlike the game's
    /// Save, which writes one first; Load below reads this same layout.
    /// </summary>
    public void Save(ZPackage pkg)
    {
        pkg.Write(m_inventory.Count);
        foreach (ItemDrop.ItemData item in m_inventory)
        {
            pkg.Write(item.m_dropPrefab != null ? item.m_dropPrefab.name : "");
            pkg.Write(item.m_stack);
            pkg.Write(item.m_durability);
            pkg.Write(item.m_gridPos.x);
            pkg.Write(item.m_gridPos.y);
            pkg.Write(item.m_equiped);
            pkg.Write(item.m_quality);
            pkg.Write(item.m_variant);
            pkg.Write(item.m_crafterID);
            pkg.Write(item.m_crafterName);
            pkg.Write(item.m_customData.Count);
            foreach (KeyValuePair<string, string> pair in item.m_customData)
            {
                pkg.Write(pair.Key);
                pkg.Write(pair.Value);
            }
        }
    }

    public void Load(ZPackage pkg)
    {
        m_inventory.Clear();
        int count = pkg.ReadInt();
        for (int i = 0; i < count; i++)
        {
            string name = pkg.ReadString();
            int stack = pkg.ReadInt();
            float durability = pkg.ReadSingle();
            Vector2i pos = new Vector2i(pkg.ReadInt(), pkg.ReadInt());
            bool equiped = pkg.ReadBool();
            int quality = pkg.ReadInt();
            int variant = pkg.ReadInt();
            long crafterID = pkg.ReadLong();
            string crafterName = pkg.ReadString();
            Dictionary<string, string> customData = new Dictionary<string, string>();
            int pairs = pkg.ReadInt();
            for (int n = 0; n < pairs; n++) customData[pkg.ReadString()] = pkg.ReadString();
            AddItem(name, stack, durability, pos, equiped, quality, variant, crafterID, crafterName, customData);
        }
        Changed();
    }
}
