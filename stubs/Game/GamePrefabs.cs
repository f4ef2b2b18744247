// Stand-in for the game's content: the item, projectile, effect and creature prefabs that MaxAxe
// and the host use, with plain vanilla-like stats, and the player. Art is blank: empty objects
// with the names and child transforms that MaxAxe looks up.
using System.Collections.Generic;
using UnityEngine;
using ItemType = ItemDrop.ItemData.ItemType;
using SkillType = Skills.SkillType;

public static class GamePrefabs
{
    private static GameObject s_objectDB;
    private static readonly List<GameObject> s_scenePrefabs = new List<GameObject>();
    private static readonly Dictionary<string, GameObject> s_creatures = new Dictionary<string, GameObject>();
    private static GameObject s_player;

    public static readonly Dictionary<string, string> Words = new Dictionary<string, string>
    {
        { "msg_broke", "$1 broke" }, { "msg_added", "Added" }, { "inventory_full", "Inventory full" },
        { "item_axe_bronze", "Bronze axe" }, { "item_spear_bronze", "Bronze spear" }, { "item_knife_flint", "Flint knife" },
        { "item_knife_butcher", "Butcher knife" }, { "item_club", "Club" }, { "item_mace_bronze", "Bronze mace" },
        { "item_mace_silver", "Frostner" }, { "item_sword_bronze", "Bronze sword" }, { "item_thswordkrom", "Krom" },
        { "item_battleaxe", "Battleaxe" }, { "item_atgeir_bronze", "Bronze atgeir" }, { "item_pickaxe_bronze", "Bronze pickaxe" },
        { "item_sledge_stagbreaker", "Stagbreaker" }, { "item_shield_wood", "Wood shield" },
        { "item_shield_bronzebuckler", "Bronze buckler" }, { "item_torch", "Torch" }, { "item_stone", "Stone" },
        { "item_wisp", "Wisp" }, { "item_eitr", "Refined eitr" }, { "item_chicken_egg", "Egg" }, { "item_tankard", "Tankard" }
    };

    public static GameObject ObjectDBPrefab { get { Build(); return s_objectDB; } }

    public static List<GameObject> ScenePrefabs { get { Build(); return s_scenePrefabs; } }

    public static GameObject PlayerPrefab { get { Build(); return s_player; } }

    public static GameObject GetCreature(string name) { Build(); return s_creatures.TryGetValue(name, out GameObject go) ? go : null; }

    private static GameObject Blank(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    private static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static GameObject Done(GameObject go)
    {
        EngineLoop.MakePrefab(go);
        return go;
    }

    private static EffectList Effects(params string[] names)
    {
        EffectList list = new EffectList();
        List<EffectList.EffectData> data = new List<EffectList.EffectData>();
        foreach (string name in names)
        {
            data.Add(new EffectList.EffectData { m_prefab = s_scenePrefabs.Find(p => p.name == name) });
        }
        list.m_effectPrefabs = data.ToArray();
        return list;
    }

    private static Attack NewAttack(string animation, Attack.AttackType type = Attack.AttackType.Horizontal, float range = 1.5f, float angle = 90f)
    {
        return new Attack { m_attackAnimation = animation, m_attackType = type, m_attackRange = range, m_attackAngle = angle };
    }

    private static GameObject Item(string name, string token, ItemType type, SkillType skill, float weight, int stack, Attack primary, Attack secondary,
        float blunt = 0f, float slash = 0f, float pierce = 0f, int variants = 1, string attachChild = null)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ZNetView>();
        go.AddComponent<ZSyncTransform>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        ItemDrop drop = go.AddComponent<ItemDrop>();
        ItemDrop.ItemData.SharedData shared = drop.m_itemData.m_shared;
        shared.m_name = token;
        shared.m_itemType = type;
        shared.m_skillType = skill;
        shared.m_weight = weight;
        shared.m_maxStackSize = stack;
        shared.m_attack = primary;
        shared.m_secondaryAttack = secondary;
        shared.m_damages.m_blunt = blunt;
        shared.m_damages.m_slash = slash;
        shared.m_damages.m_pierce = pierce;
        shared.m_damagesPerLevel.m_blunt = blunt / 5f;
        shared.m_damagesPerLevel.m_slash = slash / 5f;
        shared.m_damagesPerLevel.m_pierce = pierce / 5f;
        bool equipable = type != ItemType.Material;
        shared.m_useDurability = equipable;
        // A drain of zero means the items built here never lose durability when used, unlike the
        // game's weapons and tools; only the torch below is given a drain of 1.
        shared.m_durabilityDrain = 0f;
        shared.m_maxQuality = equipable ? 4 : 1;
        shared.m_hitEffect = Effects("vfx_HitSparks", "fx_hit_camshake");
        shared.m_icons = new Sprite[variants];
        for (int i = 0; i < variants; i++) shared.m_icons[i] = new Sprite { name = "icon_" + name + (i > 0 ? "_" + i : "") };
        drop.m_itemData.m_durability = shared.m_maxDurability;
        drop.m_itemData.m_dropPrefab = go;
        if (attachChild != null) Blank(attachChild, go.transform);
        else if (equipable) Blank("model", Blank("attach", go.transform).transform);
        s_objectDB.GetComponent<ObjectDB>().m_items.Add(go);
        return go;
    }

    private static void Build()
    {
        if (s_objectDB != null) return;
        s_objectDB = Prefab("ObjectDB");
        ObjectDB db = s_objectDB.AddComponent<ObjectDB>();

        foreach (string effect in new[] { "vfx_WishbonePing", "vfx_auto_pickup", "sfx_club_hit", "vfx_HitSparks", "fx_hit_camshake",
            "sfx_hatchling_coldball_explode", "vfx_frostarrow_hit", "sfx_ProjectileHit", "vfx_blob_hit", "fx_radiation_hit",
            "fx_egg_splash", "vfx_sledge_hit", "sfx_sledge_hit", "sfx_tankard_drink", "vfx_spear_hit" })
        {
            s_scenePrefabs.Add(Done(Prefab(effect)));
        }
        foreach (string name in new[] { "flintspear_projectile", "bronzespear_projectile" })
        {
            GameObject projectile = Prefab(name);
            projectile.AddComponent<ZNetView>();
            Projectile p = projectile.AddComponent<Projectile>();
            p.m_gravity = 5f;
            p.m_respawnItemOnHit = true;
            p.m_hitEffects = Effects("vfx_spear_hit");
            Blank("trail", projectile.transform);
            Blank("visual", projectile.transform);
            s_scenePrefabs.Add(Done(projectile));
        }

        Attack spearThrow = NewAttack("spear_throw", Attack.AttackType.Projectile);
        spearThrow.m_attackProjectile = s_scenePrefabs.Find(p => p.name == "bronzespear_projectile");
        spearThrow.m_consumeItem = true;
        spearThrow.m_projectileVel = 25f;
        spearThrow.m_projectileAccuracy = 2f;

        Item("AxeBronze", "$item_axe_bronze", ItemType.OneHandedWeapon, SkillType.Axes, 2f, 1, NewAttack("swing_axe"), NewAttack("axe_secondary"), slash: 40f);
        Item("SpearBronze", "$item_spear_bronze", ItemType.OneHandedWeapon, SkillType.Spears, 1.5f, 1, NewAttack("spear_poke", range: 2f), spearThrow, pierce: 35f);
        Item("KnifeFlint", "$item_knife_flint", ItemType.OneHandedWeapon, SkillType.Knives, 0.3f, 1, NewAttack("knife_stab"), NewAttack("knife_secondary"), slash: 12f, pierce: 12f);
        Item("KnifeButcher", "$item_knife_butcher", ItemType.OneHandedWeapon, SkillType.Knives, 0.3f, 1, NewAttack("knife_stab"), NewAttack("knife_secondary"), slash: 10f);
        Item("Club", "$item_club", ItemType.OneHandedWeapon, SkillType.Clubs, 2f, 1, NewAttack("swing_longsword"), NewAttack(""), blunt: 12f);
        Item("MaceBronze", "$item_mace_bronze", ItemType.OneHandedWeapon, SkillType.Clubs, 2.5f, 1, NewAttack("mace_swing"), NewAttack("mace_secondary", Attack.AttackType.Vertical, 1.5f, 60f), blunt: 35f);
        Item("MaceSilver", "$item_mace_silver", ItemType.OneHandedWeapon, SkillType.Clubs, 2.5f, 1, NewAttack("mace_swing"), NewAttack("mace_secondary", Attack.AttackType.Vertical, 1.5f, 60f), blunt: 55f);
        Item("SwordBronze", "$item_sword_bronze", ItemType.OneHandedWeapon, SkillType.Swords, 0.8f, 1, NewAttack("swing_longsword"), NewAttack("sword_secondary"), slash: 35f);
        Item("THSwordKrom", "$item_thswordkrom", ItemType.TwoHandedWeapon, SkillType.Swords, 3f, 1, NewAttack("greatsword"), NewAttack("greatsword_secondary"), slash: 100f);
        Item("Battleaxe", "$item_battleaxe", ItemType.TwoHandedWeapon, SkillType.Axes, 3f, 1, NewAttack("battleaxe_attack"), NewAttack("battleaxe_secondary"), slash: 70f);
        Item("AtgeirBronze", "$item_atgeir_bronze", ItemType.TwoHandedWeapon, SkillType.Polearms, 3.5f, 1, NewAttack("atgeir_attack", range: 2.5f), NewAttack("atgeir_secondary", Attack.AttackType.Area, 2.5f, 360f), pierce: 50f);
        Item("PickaxeBronze", "$item_pickaxe_bronze", ItemType.TwoHandedWeapon, SkillType.Pickaxes, 2.5f, 1, NewAttack("swing_pickaxe"), NewAttack(""), pierce: 20f);
        GameObject sledge = Item("SledgeStagbreaker", "$item_sledge_stagbreaker", ItemType.TwoHandedWeapon, SkillType.Clubs, 4f, 1, NewAttack("swing_sledge", Attack.AttackType.Area, 2f, 360f), NewAttack(""), blunt: 20f);
        sledge.GetComponent<ItemDrop>().m_itemData.m_shared.m_triggerEffect = Effects("vfx_sledge_hit", "sfx_sledge_hit");
        Item("ShieldWood", "$item_shield_wood", ItemType.Shield, SkillType.Blocking, 4f, 1, NewAttack(""), NewAttack(""), variants: 3)
            .transform.Find("attach").gameObject.AddComponent<ItemStyle>();
        Item("ShieldBronzeBuckler", "$item_shield_bronzebuckler", ItemType.Shield, SkillType.Blocking, 3f, 1, NewAttack(""), NewAttack(""))
            .transform.Find("attach").gameObject.AddComponent<ItemStyle>();
        ItemDrop torch = Item("Torch", "$item_torch", ItemType.Torch, SkillType.Clubs, 1f, 1, NewAttack("swing_torch"), NewAttack(""), blunt: 4f).GetComponent<ItemDrop>();
        torch.m_itemData.m_shared.m_damages.m_fire = 15f;
        torch.m_itemData.m_shared.m_maxDurability = 20f;
        torch.m_itemData.m_shared.m_durabilityDrain = 1f;
        torch.m_itemData.m_durability = 20f;
        Blank("equiped", torch.transform.Find("attach")).SetActive(false);
        Item("Stone", "$item_stone", ItemType.Material, SkillType.None, 2f, 50, NewAttack(""), NewAttack(""), attachChild: "model");
        Item("Wisp", "$item_wisp", ItemType.Material, SkillType.None, 0.1f, 100, NewAttack(""), NewAttack(""), attachChild: "demister_ball");
        Item("Eitr", "$item_eitr", ItemType.Material, SkillType.None, 0.5f, 100, NewAttack(""), NewAttack(""), attachChild: "model");
        Item("ChickenEgg", "$item_chicken_egg", ItemType.Material, SkillType.None, 0.5f, 20, NewAttack(""), NewAttack(""), attachChild: "model");
        ItemDrop tankard = Item("Tankard", "$item_tankard", ItemType.OneHandedWeapon, SkillType.Unarmed, 1f, 1, NewAttack("emote_drink"), NewAttack(""), blunt: 2f).GetComponent<ItemDrop>();
        tankard.m_itemData.m_shared.m_ammoType = "mead";
        tankard.m_itemData.m_shared.m_startEffect = Effects("sfx_tankard_drink");

        foreach (GameObject item in db.m_items)
        {
            ItemDrop drop = item.GetComponent<ItemDrop>();
            if (drop.m_itemData.m_shared.m_maxQuality > 1)
            {
                // Each upgradable item gets a recipe with an empty resource list, so it needs no
                // materials to craft or upgrade, unlike the game's recipes.
                Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
                recipe.name = "Recipe_" + item.name;
                recipe.m_item = drop;
                db.m_recipes.Add(recipe);
            }
            Done(item);
        }
        Done(s_objectDB);

        GameObject greyling = Prefab("Greyling");
        greyling.AddComponent<ZNetView>();
        greyling.AddComponent<CapsuleCollider>();
        greyling.AddComponent<BaseAI>().m_aggravatable = false;
        Character creature = greyling.AddComponent<Character>();
        creature.m_name = "Greyling";
        creature.m_faction = Character.Faction.ForestMonsters;
        creature.m_health = 1000f;
        s_creatures.Add("Greyling", Done(greyling));

        s_player = BuildPlayer();
    }

    private static GameObject BuildPlayer()
    {
        GameObject go = Prefab("Player");
        GameObject visual = Blank("Visual", go.transform);
        visual.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "player_rac" };
        visual.AddComponent<CharacterAnimEvent>();
        go.AddComponent<ZNetView>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>();
        go.AddComponent<ZSyncAnimation>();
        VisEquipment vis = go.AddComponent<VisEquipment>();
        vis.m_isPlayer = true;
        vis.m_rightHand = Blank("RightHand", visual.transform).transform;
        vis.m_leftHand = Blank("LeftHand", visual.transform).transform;
        vis.m_backMelee = Blank("BackMelee", visual.transform).transform;
        vis.m_backShield = Blank("BackShield", visual.transform).transform;
        Skills skills = go.AddComponent<Skills>();
        foreach (SkillType type in new[] { SkillType.Swords, SkillType.Knives, SkillType.Clubs, SkillType.Polearms, SkillType.Spears,
            SkillType.Blocking, SkillType.Axes, SkillType.Bows, SkillType.ElementalMagic, SkillType.Unarmed, SkillType.Pickaxes })
        {
            // Skill icons are blank sprites and each description is only the skill's name followed
            // by " skill.", where the game has art and written descriptions.
            skills.m_skills.Add(new Skills.SkillDef { m_skill = type, m_icon = new Sprite { name = "icon_skill_" + type }, m_description = type + " skill." });
        }
        GameObject unarmed = Prefab("PlayerUnarmed");
        ItemDrop fists = unarmed.AddComponent<ItemDrop>();
        fists.m_itemData.m_shared.m_name = "Unarmed";
        fists.m_itemData.m_shared.m_skillType = SkillType.Unarmed;
        fists.m_itemData.m_shared.m_itemType = ItemType.OneHandedWeapon;
        fists.m_itemData.m_shared.m_attack = NewAttack("punch", range: 1f);
        fists.m_itemData.m_shared.m_secondaryAttack = NewAttack("kick", range: 1f);
        fists.m_itemData.m_shared.m_damages.m_blunt = 4f;
        go.AddComponent<Player>().m_unarmedWeapon = fists;
        Done(unarmed);
        return Done(go);
    }
}
