// Stand-in for the game's start-up: the scene objects the game creates before the main menu, the
// main menu, spawning the local player and creatures. Plain stand-in, no mod rules.
using UnityEngine;
using UnityEngine.UI;

public static class StandInGame
{
    /// <summary>Creates the game's scene objects and opens the main menu, which sets up the item database.</summary>
    public static void Start()
    {
        new GameObject("ZNetScene").AddComponent<ZNetScene>().m_prefabs = GamePrefabs.ScenePrefabs;
        new GameObject("ZoneSystem").AddComponent<ZoneSystem>();
        new GameObject("ZNet").AddComponent<ZNet>();
        new GameObject("MessageHud").AddComponent<MessageHud>();
        new GameObject("Console").AddComponent<Console>();
        new GameObject("Chat").AddComponent<Chat>();
        new GameObject("TextViewer").AddComponent<TextViewer>();
        GameObject gui = new GameObject("InventoryGui");
        gui.SetActive(false);
        InventoryGui inventoryGui = gui.AddComponent<InventoryGui>();
        GameObject button = new GameObject("CraftButton");
        button.transform.SetParent(gui.transform, false);
        inventoryGui.m_craftButton = button.AddComponent<Button>();
        button.AddComponent<UITooltip>();
        GameObject craftType = new GameObject("ItemCraftType");
        craftType.transform.SetParent(gui.transform, false);
        inventoryGui.m_itemCraftType = craftType.AddComponent<Text>();
        GameObject grid = new GameObject("PlayerGrid");
        grid.transform.SetParent(gui.transform, false);
        inventoryGui.m_playerGrid = grid.AddComponent<InventoryGrid>();
        gui.SetActive(true);
        new GameObject("HotkeyBar").AddComponent<HotkeyBar>();
        new GameObject("FejdStartup").AddComponent<FejdStartup>();
    }

    /// <summary>Spawns a player at the origin facing +z and makes it the local player.</summary>
    public static Player SpawnPlayer()
    {
        Player player = Object.Instantiate(GamePrefabs.PlayerPrefab, Vector3.zero, Quaternion.identity).GetComponent<Player>();
        Player.m_localPlayer = player;
        player.OnSpawned(true);
        return player;
    }

    /// <summary>Spawns a creature that far ahead of the player, facing it.</summary>
    public static Character SpawnCreature(string prefabName, float distance)
    {
        GameObject prefab = GamePrefabs.GetCreature(prefabName);
        if (prefab == null) return null;
        Transform player = Player.m_localPlayer.transform;
        Vector3 position = player.position + player.forward * distance;
        return Object.Instantiate(prefab, position, Quaternion.LookRotation(-player.forward)).GetComponent<Character>();
    }
}
