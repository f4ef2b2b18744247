// Stand-in for the game's Humanoid and Player: hands, equipping, attacks, pick-up, drops, durability
// drain and skills. Plain stand-in: the game's generic part of each flow, no mod rules.
using System.Collections.Generic;
using UnityEngine;

public class Humanoid : Character
{
    public ItemDrop m_unarmedWeapon;
    protected Inventory m_inventory;
    protected VisEquipment m_visEquipment;
    protected CharacterAnimEvent m_animEvent;
    protected Rigidbody m_body;
    protected ItemDrop.ItemData m_rightItem;
    protected ItemDrop.ItemData m_leftItem;
    protected ItemDrop.ItemData m_hiddenRightItem;
    protected ItemDrop.ItemData m_hiddenLeftItem;
    protected Attack m_currentAttack;
    protected Attack m_previousAttack;
    protected bool m_currentAttackIsSecondary;
    protected float m_timeSinceLastAttack = 10f;

    protected override void Awake()
    {
        base.Awake();
        m_inventory = new Inventory("Inventory", null, 8, 4);
        m_visEquipment = GetComponent<VisEquipment>();
        m_animEvent = GetComponentInChildren<CharacterAnimEvent>();
        m_body = GetComponent<Rigidbody>();
    }

    public Inventory GetInventory() { return m_inventory; }

    public ItemDrop.ItemData GetRightItem() { return m_rightItem; }

    public ItemDrop.ItemData GetLeftItem() { return m_leftItem; }

    public override bool InAttack() { return m_currentAttack != null; }

    public ItemDrop.ItemData GetCurrentWeapon()
    {
        if (m_rightItem != null && m_rightItem.IsWeapon()) return m_rightItem;
        if (m_leftItem != null && m_leftItem.IsWeapon() && m_leftItem.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Torch) return m_leftItem;
        return m_unarmedWeapon != null ? m_unarmedWeapon.m_itemData : null;
    }

    public bool IsItemEquiped(ItemDrop.ItemData item)
    {
        return item != null && (item == m_rightItem || item == m_leftItem || item == m_hiddenRightItem || item == m_hiddenLeftItem);
    }

    public bool StartAttack(Character target, bool secondaryAttack)
    {
        if (InAttack()) return false;
        ItemDrop.ItemData weapon = GetCurrentWeapon();
        if (weapon == null) return false;
        if (secondaryAttack ? !weapon.HaveSecondaryAttack() : !weapon.HavePrimaryAttack()) return false;
        Attack attack = (secondaryAttack ? weapon.m_shared.m_secondaryAttack : weapon.m_shared.m_attack).Clone();
        if (!attack.Start(this, m_body, m_zanim, m_animEvent, m_visEquipment, weapon, m_previousAttack, m_timeSinceLastAttack, 0f)) return false;
        m_currentAttack = attack;
        m_currentAttackIsSecondary = secondaryAttack;
        m_timeSinceLastAttack = 0f;
        return true;
    }

    protected void UpdateAttack(float dt)
    {
        m_timeSinceLastAttack += dt;
        if (m_currentAttack == null) return;
        m_currentAttack.Update(dt);
        if (m_currentAttack != null && m_currentAttack.IsDone())
        {
            m_currentAttack.Stop();
            m_previousAttack = m_currentAttack;
            m_currentAttack = null;
        }
    }

    protected void UpdateEquipment(float dt)
    {
        if (m_rightItem != null && m_rightItem.m_shared.m_useDurability && m_rightItem.m_shared.m_durabilityDrain > 0f) DrainEquipedItemDurability(m_rightItem, dt);
        if (m_leftItem != null && m_leftItem.m_shared.m_useDurability && m_leftItem.m_shared.m_durabilityDrain > 0f) DrainEquipedItemDurability(m_leftItem, dt);
    }

    public void DrainEquipedItemDurability(ItemDrop.ItemData item, float dt)
    {
        item.m_durability -= item.m_shared.m_durabilityDrain * dt;
        if (item.m_durability > 0f) return;
        Message(MessageHud.MessageType.TopLeft, Localization.instance.Localize("$msg_broke", item.m_shared.m_name), 0, item.GetIcon());
        UnequipItem(item, false);
        if (item.m_shared.m_destroyBroken) m_inventory.RemoveItem(item);
    }

    /// <summary>
    /// The triggerEquipEffects argument is ignored and no equip effects play, unlike the game's
    /// EquipItem, where the flag chooses whether they play.
    /// </summary>
    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (IsItemEquiped(item)) return true;
        if (!m_inventory.ContainsItem(item) || !item.IsEquipable() || InAttack()) return false;
        switch (item.m_shared.m_itemType)
        {
            case ItemDrop.ItemData.ItemType.OneHandedWeapon:
            case ItemDrop.ItemData.ItemType.Torch:
            case ItemDrop.ItemData.ItemType.Tool:
                UnequipItem(m_rightItem, false);
                m_rightItem = item;
                break;
            case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
                UnequipItem(m_rightItem, false);
                UnequipItem(m_leftItem, false);
                m_rightItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Shield:
            case ItemDrop.ItemData.ItemType.Bow:
                UnequipItem(m_leftItem, false);
                if (m_rightItem != null && m_rightItem.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon) UnequipItem(m_rightItem, false);
                m_leftItem = item;
                break;
            // Helmet, chest, legs, shoulder and utility items pass IsEquipable but end here and
            // are refused, unlike the game, which equips them into their own armor slots.
            default:
                return false;
        }
        m_hiddenRightItem = null;
        m_hiddenLeftItem = null;
        item.m_equiped = true;
        SetupEquipment();
        return true;
    }

    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null) return;
        if (m_currentAttack != null && m_currentAttack.GetWeapon() == item)
        {
            m_currentAttack.Stop();
            m_previousAttack = m_currentAttack;
            m_currentAttack = null;
        }
        if (m_rightItem == item) m_rightItem = null;
        if (m_leftItem == item) m_leftItem = null;
        if (m_hiddenRightItem == item) m_hiddenRightItem = null;
        if (m_hiddenLeftItem == item) m_hiddenLeftItem = null;
        item.m_equiped = false;
        SetupEquipment();
    }

    /// <summary>Puts the hand items on the back.</summary>
    public void HideHandItems()
    {
        if (m_rightItem == null && m_leftItem == null) return;
        m_hiddenRightItem = m_rightItem;
        m_hiddenLeftItem = m_leftItem;
        m_rightItem = null;
        m_leftItem = null;
        SetupEquipment();
    }

    protected void SetupEquipment()
    {
        if (m_visEquipment == null) return;
        m_visEquipment.SetRightItem(m_rightItem?.m_dropPrefab != null ? m_rightItem.m_dropPrefab.name : "");
        m_visEquipment.SetLeftItem(m_leftItem?.m_dropPrefab != null ? m_leftItem.m_dropPrefab.name : "", m_leftItem != null ? m_leftItem.m_variant : 0);
        m_visEquipment.SetRightBackItem(m_hiddenRightItem?.m_dropPrefab != null ? m_hiddenRightItem.m_dropPrefab.name : "");
        m_visEquipment.SetLeftBackItem(m_hiddenLeftItem?.m_dropPrefab != null ? m_hiddenLeftItem.m_dropPrefab.name : "", m_hiddenLeftItem != null ? m_hiddenLeftItem.m_variant : 0);
        m_visEquipment.UpdateEquipmentVisuals();
    }

    public bool Pickup(GameObject go, bool autoequip = true, bool autoPickupDelay = true)
    {
        ItemDrop itemDrop = go.GetComponent<ItemDrop>();
        if (itemDrop == null || !itemDrop.CanPickup()) return false;
        ItemDrop.ItemData item = itemDrop.m_itemData;
        int amount = item.m_stack;
        if (!m_inventory.CanAddItem(item) || !m_inventory.AddItem(item))
        {
            Message(MessageHud.MessageType.Center, "$inventory_full");
            return false;
        }
        Message(MessageHud.MessageType.TopLeft, "$msg_added " + item.m_shared.m_name, amount, item.GetIcon());
        ZNetScene.instance.Destroy(go);
        return true;
    }

    public bool DropItem(Inventory inventory, ItemDrop.ItemData item, int amount)
    {
        if (amount == 0) return false;
        if (IsItemEquiped(item)) UnequipItem(item, false);
        if (item.m_dropPrefab == null) return false;
        item.m_dropPrefab.GetComponent<ItemDrop>().DropItem(item, amount, transform.position + transform.forward + Vector3.up * 0.5f, transform.rotation);
        inventory.RemoveItem(item, amount);
        return true;
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new List<Player>();
    protected Skills m_skills;

    protected override void Awake()
    {
        base.Awake();
        m_faction = Faction.Players;
        m_skills = GetComponent<Skills>();
        s_players.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        s_players.Remove(this);
        if (m_localPlayer == this) m_localPlayer = null;
    }

    public static List<Player> GetAllPlayers() { return s_players; }

    public override bool IsPlayer() { return true; }

    public Skills GetSkills() { return m_skills; }

    /// <summary>
    /// In this stub OnSpawned only logs, and nothing in this class sets m_localPlayer, so Message
    /// shows nothing unless it is set elsewhere; the game's OnSpawned makes the spawned player the
    /// local one.
    /// </summary>
    public void OnSpawned(bool spawnValid)
    {
        Debug.Log("Player spawned");
    }

    public override float GetSkillLevel(Skills.SkillType skill) { return m_skills.GetSkillLevel(skill); }

    public override float GetSkillFactor(Skills.SkillType skill) { return m_skills.GetSkillFactor(skill); }

    public override float GetRandomSkillFactor(Skills.SkillType skill) { return m_skills.GetRandomSkillFactor(skill); }

    public override void RaiseSkill(Skills.SkillType skill, float value = 1f) { m_skills.RaiseSkill(skill, value); }

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }

    /// <summary>
    /// InPlaceMode, IsTeleporting and InCutscene always return false here, whereas the game's
    /// Player reports its build placement, teleport and intro states.
    /// </summary>
    public bool InPlaceMode() { return false; }

    public bool IsTeleporting() { return false; }

    public bool InCutscene() { return false; }

    /// <summary>
    /// The body is empty, while the game's Player.Update handles input, stamina, interaction and
    /// more each frame; here only FixedUpdate drives attacks and durability drain.
    /// </summary>
    private void Update()
    {
    }

    private void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        UpdateAttack(dt);
        UpdateEquipment(dt);
    }

    public void ConsumeResources(Piece.Requirement[] requirements, int qualityLevel, int itemQuality)
    {
        foreach (Piece.Requirement requirement in requirements)
        {
            if (requirement.m_resItem == null) continue;
            int amount = requirement.GetAmount(qualityLevel);
            if (amount > 0) m_inventory.RemoveItem(requirement.m_resItem.m_itemData.m_shared.m_name, amount, itemQuality);
        }
    }

    /// <summary>Writes the inventory for a later Load.</summary>
    public void Save(ZPackage pkg) { m_inventory.Save(pkg); }

    /// <summary>Reads the inventory back and equips what was equipped.</summary>
    public void Load(ZPackage pkg)
    {
        m_inventory.Load(pkg);
        foreach (ItemDrop.ItemData item in m_inventory.GetAllItems())
        {
            if (item.m_equiped)
            {
                item.m_equiped = false;
                EquipItem(item, false);
            }
        }
    }
}
