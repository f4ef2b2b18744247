// Stand-in for the game's item and prefab databases (ObjectDB, ZNetScene) and the main menu
// (FejdStartup) that sets up the item database at start. Plain stand-in, no mod rules.
using System.Collections.Generic;
using UnityEngine;

public class ObjectDB : MonoBehaviour
{
    private static ObjectDB m_instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    private Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

    public static ObjectDB instance => m_instance;

    private void Awake()
    {
        m_instance = this;
        UpdateRegisters();
    }

    private void OnDestroy()
    {
        if (m_instance == this) m_instance = null;
    }

    private void UpdateRegisters()
    {
        m_itemByHash.Clear();
        foreach (GameObject item in m_items) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    public GameObject GetItemPrefab(string name)
    {
        return GetItemPrefab(name.GetStableHashCode());
    }

    public GameObject GetItemPrefab(int hash)
    {
        return m_itemByHash.TryGetValue(hash, out GameObject item) ? item : null;
    }

    public Recipe GetRecipe(ItemDrop.ItemData item)
    {
        return m_recipes.Find(r => r.m_item != null && r.m_item.m_itemData.m_shared.m_name == item.m_shared.m_name);
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetPrefab(string name)
    {
        return m_prefabs.Find(p => p.name == name);
    }

    /// <summary>
    /// This destroys the object only locally, unlike the game's ZNetScene.Destroy, which also
    /// removes the object's network data for all peers.
    /// </summary>
    public void Destroy(GameObject go)
    {
        UnityEngine.Object.Destroy(go);
    }
}

public class FejdStartup : MonoBehaviour
{
    public static FejdStartup instance;
    private GameObject m_objectDBPrefab;

    private void Awake()
    {
        instance = this;
        m_objectDBPrefab = GamePrefabs.ObjectDBPrefab;
        SetupObjectDB();
    }

    /// <summary>Creates the game's item database from the prefab.</summary>
    private void SetupObjectDB()
    {
        Instantiate(m_objectDBPrefab).name = "_GameMain";
    }
}
