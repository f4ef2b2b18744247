// Stand-in for the game's creatures: Character (health, damage, messages, skills access),
// BaseAI (who is an enemy) and the status effect manager. Plain stand-in, no mod rules.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour, IDestructible
{
    public enum Faction { Players, AnimalsVeg, ForestMonsters, Undead }

    private static readonly List<Character> s_characters = new List<Character>();

    public string m_name = "";
    public Faction m_faction = Faction.ForestMonsters;
    public float m_health = 100f;
    public float m_radius = 0.6f;
    public float m_height = 2.5f;
    protected ZNetView m_nview;
    protected ZSyncAnimation m_zanim;
    protected Animator m_animator;
    protected SEMan m_seman;
    protected BaseAI m_baseAI;
    protected bool m_pvp;

    protected virtual void Awake()
    {
        s_characters.Add(this);
        m_nview = GetComponent<ZNetView>();
        m_zanim = GetComponent<ZSyncAnimation>();
        m_animator = GetComponentInChildren<Animator>();
        m_baseAI = GetComponent<BaseAI>();
        m_seman = new SEMan(this, m_nview);
    }

    protected virtual void OnDestroy()
    {
        s_characters.Remove(this);
    }

    public static List<Character> GetAllCharacters() { return s_characters; }

    public ZDOID GetZDOID() { return m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().m_uid : ZDOID.None; }

    public virtual bool IsPlayer() { return false; }

    public bool IsPVPEnabled() { return m_pvp; }

    public bool IsDodgeInvincible() { return false; }

    public bool IsDead() { return m_health <= 0f; }

    public float GetHealth() { return m_health; }

    public BaseAI GetBaseAI() { return m_baseAI; }

    public SEMan GetSEMan() { return m_seman; }

    public DestructibleType GetDestructibleType() { return DestructibleType.Character; }

    public virtual bool InAttack() { return false; }

    public virtual float GetSkillLevel(Skills.SkillType skill) { return 0f; }

    public virtual float GetSkillFactor(Skills.SkillType skill) { return 0f; }

    public virtual float GetRandomSkillFactor(Skills.SkillType skill) { return 1f; }

    public virtual void RaiseSkill(Skills.SkillType skill, float value = 1f) { }

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) { }

    /// <summary>The network's damage entry point: applies the hit.</summary>
    private void RPC_Damage(long sender, HitData hit)
    {
        Damage(hit);
    }

    /// <summary>Takes the hit's damage from the health and reports it.</summary>
    public void Damage(HitData hit)
    {
        if (IsDead()) return;
        // This stub takes the hit's total straight off health, without the resistances, armor,
        // blocking and owner RPC that the game's Character applies.
        float damage = hit.GetTotalDamage();
        m_health -= damage;
        Debug.Log($"{m_name} took {damage:0.#} damage ({hit.m_damage}), health {m_health:0.#}");
        if (IsDead())
        {
            Debug.Log($"{m_name} died");
            ZNetScene.instance.Destroy(gameObject);
        }
    }
}

public class BaseAI : MonoBehaviour
{
    public bool m_aggravatable;

    public bool IsAggravatable() { return m_aggravatable; }

    public static bool IsEnemy(Character a, Character b)
    {
        // This stub counts as enemies any two different characters whose factions differ and
        // neither of which is AnimalsVeg; the game's rule also weighs tameness, player PvP and
        // other cases.
        return a != b && a.m_faction != b.m_faction && a.m_faction != Character.Faction.AnimalsVeg && b.m_faction != Character.Faction.AnimalsVeg;
    }
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;
    public bool m_flashIcon;
    protected Character m_character;

    public virtual void Setup(Character character) { m_character = character; }
}

public class SE_Stats : StatusEffect
{
}

public class SEMan
{
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();
    private Character m_character;
    private ZNetView m_nview;

    public SEMan(Character character, ZNetView nview)
    {
        m_character = character;
        m_nview = nview;
    }

    /// <summary>Lets the active status effects change an outgoing hit.</summary>
    public void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
    {
    }

    /// <summary>Fills the list with the effects the HUD shows.</summary>
    public void GetHUDStatusEffects(List<StatusEffect> effects)
    {
        // Nothing in this stub ever adds to m_statusEffects, so this always adds nothing, unlike
        // the game's SEMan, which holds the character's active effects.
        effects.AddRange(m_statusEffects.FindAll(x => x.m_icon != null));
    }
}
