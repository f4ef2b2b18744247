// Stand-in for the game's ItemDrop: an item lying in the world and its item data. Plain stand-in:
// clone, drop, load and pick-up bookkeeping only.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    [Serializable]
    public class ItemData
    {
        public enum ItemType
        {
            None = 0, Material = 1, Consumable = 2, OneHandedWeapon = 3, Bow = 4, Shield = 5, Helmet = 6,
            Chest = 7, Ammo = 9, Customization = 10, Legs = 11, Hands = 12, Trophy = 13,
            TwoHandedWeapon = 14, Torch = 15, Misc = 16, Shoulder = 17, Utility = 18, Tool = 19
        }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType = ItemType.Misc;
            public Sprite[] m_icons = new Sprite[0];
            public int m_maxStackSize = 1;
            public int m_maxQuality = 1;
            public float m_weight = 1f;
            public bool m_useDurability;
            public float m_maxDurability = 100f;
            public float m_durabilityPerLevel = 50f;
            public float m_durabilityDrain = 1f;
            public bool m_destroyBroken = true;
            public bool m_canBeReparied = true;
            public string m_ammoType = "";
            public Skills.SkillType m_skillType = Skills.SkillType.Swords;
            public HitData.DamageTypes m_damages;
            public HitData.DamageTypes m_damagesPerLevel;
            public List<string> m_damageModifiers = new List<string>();
            public float m_blockPower = 10f;
            public float m_blockPowerPerLevel;
            public float m_timedBlockBonus = 1.5f;
            public float m_backstabBonus = 4f;
            public float m_equipDuration = 1f;
            public bool m_dodgeable;
            public bool m_blockable;
            public float m_attackForce = 30f;
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
            public EffectList m_hitEffect = new EffectList();
            public EffectList m_hitTerrainEffect = new EffectList();
            public EffectList m_blockEffect = new EffectList();
            public EffectList m_startEffect = new EffectList();
            public EffectList m_triggerEffect = new EffectList();
            public EffectList m_trailStartEffect = new EffectList();
        }

        public int m_stack = 1;
        public float m_durability = 100f;
        public int m_quality = 1;
        public int m_variant;
        public SharedData m_shared = new SharedData();
        [NonSerialized] public long m_crafterID;
        [NonSerialized] public string m_crafterName = "";
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();
        [NonSerialized] public Vector2i m_gridPos = new Vector2i(0, 0);
        [NonSerialized] public bool m_equiped;
        [NonSerialized] public GameObject m_dropPrefab;
        [NonSerialized] public GameObject m_lastProjectile;

        /// <summary>A copy sharing the item's shared data, with its own custom data.</summary>
        public ItemData Clone()
        {
            ItemData copy = (ItemData)MemberwiseClone();
            copy.m_customData = new Dictionary<string, string>(m_customData);
            return copy;
        }

        public bool IsEquipable()
        {
            return m_shared.m_itemType == ItemType.Tool || m_shared.m_itemType == ItemType.OneHandedWeapon
                || m_shared.m_itemType == ItemType.TwoHandedWeapon || m_shared.m_itemType == ItemType.Bow
                || m_shared.m_itemType == ItemType.Shield || m_shared.m_itemType == ItemType.Helmet
                || m_shared.m_itemType == ItemType.Chest || m_shared.m_itemType == ItemType.Legs
                || m_shared.m_itemType == ItemType.Shoulder || m_shared.m_itemType == ItemType.Torch
                || m_shared.m_itemType == ItemType.Utility;
        }

        public bool IsWeapon()
        {
            return m_shared.m_itemType == ItemType.OneHandedWeapon || m_shared.m_itemType == ItemType.Bow
                || m_shared.m_itemType == ItemType.TwoHandedWeapon || m_shared.m_itemType == ItemType.Torch;
        }

        public bool HavePrimaryAttack() { return m_shared.m_attack != null && !string.IsNullOrEmpty(m_shared.m_attack.m_attackAnimation); }

        public bool HaveSecondaryAttack() { return m_shared.m_secondaryAttack != null && !string.IsNullOrEmpty(m_shared.m_secondaryAttack.m_attackAnimation); }

        public Sprite GetIcon() { return m_shared.m_icons.Length > 0 ? m_shared.m_icons[Mathf.Clamp(m_variant, 0, m_shared.m_icons.Length - 1)] : null; }

        public float GetMaxDurability() { return m_shared.m_maxDurability + Mathf.Max(0, m_quality - 1) * m_shared.m_durabilityPerLevel; }

        public float GetBaseBlockPower() { return m_shared.m_blockPower + Mathf.Max(0, m_quality - 1) * m_shared.m_blockPowerPerLevel; }

        public HitData.DamageTypes GetDamage()
        {
            HitData.DamageTypes damages = m_shared.m_damages;
            damages.Add(m_shared.m_damagesPerLevel, Mathf.Max(0, m_quality - 1));
            return damages;
        }
    }

    public ItemData m_itemData = new ItemData();
    public bool m_autoPickup = true;
    public bool m_autoDestroy = true;
    private ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_itemData = m_itemData.Clone();
        m_itemData.m_dropPrefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(gameObject.name.Replace("(Clone)", "").Trim()) : null;
        if (m_nview != null && m_nview.IsValid())
        {
            Load();
        }
    }

    /// <summary>Reads the item's state back from its network object.</summary>
    public void Load()
    {
        ZDO zdo = m_nview.GetZDO();
        m_itemData.m_stack = zdo.GetInt("stack", m_itemData.m_stack);
        m_itemData.m_durability = zdo.GetFloat("durability", m_itemData.m_durability);
        m_itemData.m_quality = zdo.GetInt("quality", m_itemData.m_quality);
        m_itemData.m_variant = zdo.GetInt("variant", m_itemData.m_variant);
    }

    /// <summary>Writes the item's state to its network object.</summary>
    public void Save()
    {
        // Only stack, durability, quality and variant are written, and Load reads back only those
        // four; the game's version also stores the crafter and custom data.
        if (m_nview == null || !m_nview.IsValid()) return;
        ZDO zdo = m_nview.GetZDO();
        zdo.Set("stack", m_itemData.m_stack);
        zdo.Set("durability", m_itemData.m_durability);
        zdo.Set("quality", m_itemData.m_quality);
        zdo.Set("variant", m_itemData.m_variant);
    }

    public bool CanPickup() { return m_nview != null && m_nview.IsValid(); }

    /// <summary>
    /// Drops a copy of the item into the world. Called on the item's prefab component: an instance
    /// method here (unlike the game's static one) so that patches naming this class's fields bind on
    /// .NET, whose runtime rejects instance fields read in a static method.
    /// </summary>
    public ItemDrop DropItem(ItemData item, int amount, Vector3 position, Quaternion rotation)
    {
        if (item.m_dropPrefab == null) return null;
        ItemDrop drop = Instantiate(item.m_dropPrefab, position, rotation).GetComponent<ItemDrop>();
        drop.m_itemData = item.Clone();
        drop.m_itemData.m_equiped = false;
        if (amount > 0) drop.m_itemData.m_stack = amount;
        drop.Save();
        return drop;
    }
}
