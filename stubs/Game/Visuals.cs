// Stand-in for the game's visual parts: effect lists, the character's equipment visuals, item
// styles and the synced animation and transform components. Plain stand-in: blank objects only.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EffectList
{
    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
        public int m_variant = -1;
        public bool m_attach;
        public bool m_inheritParentRotation;
        public bool m_inheritParentScale;
        public bool m_randomRotation;
        public bool m_scale;
        public string m_childTransform;
    }

    public EffectData[] m_effectPrefabs = new EffectData[0];

    /// <summary>Creates each enabled effect at the position; scalable ones take the given scale.</summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        List<GameObject> created = new List<GameObject>();
        foreach (EffectData effect in m_effectPrefabs)
        {
            // m_randomRotation, m_inheritParentRotation, m_inheritParentScale and m_childTransform
            // are never read here, so every effect takes baseRot and stays unparented unless
            // m_attach is set; the game's EffectList does use these flags.
            if (!effect.m_enabled || effect.m_prefab == null || (variant >= 0 && effect.m_variant >= 0 && effect.m_variant != variant)) continue;
            GameObject go = UnityEngine.Object.Instantiate(effect.m_prefab, basePos, baseRot);
            if (effect.m_attach && baseParent != null) go.transform.SetParent(baseParent, true);
            if (effect.m_scale) go.transform.localScale = effect.m_prefab.transform.localScale * scale;
            created.Add(go);
        }
        return created.ToArray();
    }
}

public class ItemStyle : MonoBehaviour
{
    public int m_variant;

    public void Setup(int variant)
    {
        m_variant = variant;
    }
}

public class CharacterAnimEvent : MonoBehaviour
{
}

public class ZSyncTransform : MonoBehaviour
{
    public bool m_syncPosition = true;
    public bool m_syncRotation = true;
    public bool m_syncScale;
}

public class ZSyncAnimation : MonoBehaviour
{
    private Animator m_animator;

    private void Awake()
    {
        m_animator = GetComponentInChildren<Animator>();
    }

    public void SetTrigger(string name)
    {
        // The trigger is set only on this object's own Animator, with sender 0, instead of being
        // sent to every peer as the game's ZSyncAnimation does.
        RPC_SetTrigger(0L, name);
    }

    private void RPC_SetTrigger(long sender, string name)
    {
        if (m_animator != null) m_animator.SetTrigger(name);
    }
}

/// <summary>Shows the equipped items: each hand or back item's "attach" model under its joint.</summary>
public class VisEquipment : MonoBehaviour
{
    public bool m_isPlayer;
    public Transform m_rightHand;
    public Transform m_leftHand;
    public Transform m_backMelee;
    public Transform m_backShield;
    private string m_rightItem = "";
    private string m_leftItem = "";
    private int m_leftItemVariant;
    private string m_rightBackItem = "";
    private string m_leftBackItem = "";
    private int m_leftBackItemVariant;
    private int m_currentRightItemHash;
    private int m_currentLeftItemHash;
    private int m_currentLeftItemVariant;
    private int m_currentRightBackItemHash;
    private int m_currentLeftBackItemHash;
    private GameObject m_rightItemInstance;
    private GameObject m_leftItemInstance;
    private List<GameObject> m_backItemInstances = new List<GameObject>();

    private void Awake()
    {
        m_backItemInstances = new List<GameObject>();
    }

    public GameObject GetRightItemInstance() { return m_rightItemInstance; }

    public void SetRightItem(string name) { m_rightItem = name; }

    public void SetLeftItem(string name, int variant)
    {
        m_leftItem = name;
        m_leftItemVariant = variant;
    }

    public void SetRightBackItem(string name) { m_rightBackItem = name; }

    public void SetLeftBackItem(string name, int variant)
    {
        m_leftBackItem = name;
        m_leftBackItemVariant = variant;
    }

    public void UpdateEquipmentVisuals()
    {
        SetRightHandEquiped(Hash(m_rightItem));
        SetLeftHandEquiped(Hash(m_leftItem), m_leftItemVariant);
        SetBackEquiped(Hash(m_leftBackItem), Hash(m_rightBackItem), m_leftBackItemVariant);
    }

    private static int Hash(string name) { return string.IsNullOrEmpty(name) ? 0 : name.GetStableHashCode(); }

    private bool SetRightHandEquiped(int hash)
    {
        if (m_currentRightItemHash == hash) return false;
        if (m_rightItemInstance != null) Destroy(m_rightItemInstance);
        m_rightItemInstance = null;
        m_currentRightItemHash = hash;
        if (hash != 0) m_rightItemInstance = AttachItem(hash, 0, m_rightHand);
        return true;
    }

    private bool SetLeftHandEquiped(int hash, int variant)
    {
        if (m_currentLeftItemHash == hash && m_currentLeftItemVariant == variant) return false;
        if (m_leftItemInstance != null) Destroy(m_leftItemInstance);
        m_leftItemInstance = null;
        m_currentLeftItemHash = hash;
        m_currentLeftItemVariant = variant;
        if (hash != 0) m_leftItemInstance = AttachItem(hash, variant, m_leftHand);
        return true;
    }

    private bool SetBackEquiped(int leftItem, int rightItem, int leftVariant)
    {
        if (m_currentLeftBackItemHash == leftItem && m_currentRightBackItemHash == rightItem) return false;
        foreach (GameObject go in m_backItemInstances) if (go != null) Destroy(go);
        m_backItemInstances.Clear();
        m_currentLeftBackItemHash = leftItem;
        m_currentRightBackItemHash = rightItem;
        if (leftItem != 0) m_backItemInstances.Add(AttachBackItem(leftItem, leftVariant, false));
        if (rightItem != 0) m_backItemInstances.Add(AttachBackItem(rightItem, 0, true));
        return true;
    }

    private GameObject AttachBackItem(int hash, int variant, bool rightHand)
    {
        return AttachItem(hash, variant, rightHand ? m_backMelee : m_backShield, false, true);
    }

    /// <summary>
    /// backAttach and enableEquipEffects are ignored in this stub: a back item also uses the
    /// prefab's "attach" child, or the whole prefab without one, and no equip effects play, whereas
    /// the game's version can pick a separate back model and start those effects.
    /// </summary>
    private GameObject AttachItem(int itemHash, int variant, Transform joint, bool enableEquipEffects = true, bool backAttach = false)
    {
        GameObject prefab = ObjectDB.instance.GetItemPrefab(itemHash);
        if (prefab == null) return null;
        Transform attach = prefab.transform.Find("attach");
        GameObject go = Instantiate(attach != null ? attach.gameObject : prefab, joint);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        foreach (ItemStyle style in go.GetComponentsInChildren<ItemStyle>()) style.Setup(variant);
        return go;
    }
}
