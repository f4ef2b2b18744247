// Stand-in for the game's Skills (the player's skill list and levels) and Localization (the word
// table behind $tokens). Plain stand-in, no mod rules.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class Skills : MonoBehaviour
{
    public enum SkillType
    {
        None = 0, Swords = 1, Knives = 2, Clubs = 3, Polearms = 4, Spears = 5, Blocking = 6, Axes = 7, Bows = 8,
        ElementalMagic = 9, BloodMagic = 10, Unarmed = 11, Pickaxes = 12, WoodCutting = 13, Crossbows = 14,
        Jump = 100, Sneak = 101, Run = 102, Swim = 103, Fishing = 104, Ride = 110, All = 999
    }

    [Serializable]
    public class SkillDef
    {
        public SkillType m_skill = SkillType.Swords;
        public Sprite m_icon;
        public string m_description = "";
        public float m_increseStep = 1f;
    }

    public class Skill
    {
        public SkillDef m_info;
        public float m_level;

        public Skill(SkillDef info)
        {
            m_info = info;
        }
    }

    public List<SkillDef> m_skills = new List<SkillDef>();
    private Dictionary<SkillType, Skill> m_skillData = new Dictionary<SkillType, Skill>();
    private Player m_player;

    private void Awake()
    {
        m_player = GetComponent<Player>();
        m_skillData = new Dictionary<SkillType, Skill>();
        m_skills = new List<SkillDef>(m_skills);
    }

    private SkillDef GetSkillDef(SkillType type)
    {
        return m_skills.Find(x => x.m_skill == type);
    }

    private Skill GetSkill(SkillType type)
    {
        if (!m_skillData.TryGetValue(type, out Skill skill))
        {
            skill = new Skill(GetSkillDef(type));
            m_skillData.Add(type, skill);
        }
        skill.m_info = GetSkillDef(type) ?? skill.m_info;
        return skill;
    }

    /// <summary>Raises a known skill by its step times the factor; an unknown skill is ignored.</summary>
    public void RaiseSkill(SkillType skillType, float factor = 1f)
    {
        if (skillType == SkillType.None || GetSkillDef(skillType) == null) return;
        Skill skill = GetSkill(skillType);
        // The level grows at once by m_increseStep times factor and is capped at 100, where the
        // game's Skills gathers raises toward a level-up threshold: at level 99.5, a step of 1 and
        // a factor of 1 give 100, not 100.5.
        skill.m_level = Mathf.Min(100f, skill.m_level + skill.m_info.m_increseStep * factor);
    }

    public float GetSkillLevel(SkillType skillType)
    {
        return m_skillData.TryGetValue(skillType, out Skill skill) ? skill.m_level : 0f;
    }

    public float GetSkillFactor(SkillType skillType)
    {
        return Mathf.Clamp01(GetSkillLevel(skillType) / 100f);
    }

    public void GetRandomSkillRange(out float min, out float max, SkillType skillType)
    {
        float center = Mathf.Lerp(0.4f, 1f, GetSkillFactor(skillType));
        min = Mathf.Clamp01(center - 0.15f);
        max = Mathf.Clamp01(center + 0.15f);
    }

    public float GetRandomSkillFactor(SkillType skillType)
    {
        GetRandomSkillRange(out float min, out float max, skillType);
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>The skills the player knows, each with its level.</summary>
    public List<Skill> GetSkillList()
    {
        List<Skill> list = new List<Skill>();
        foreach (SkillDef def in m_skills)
        {
            Skill skill = m_skillData.TryGetValue(def.m_skill, out Skill known) ? known : new Skill(def);
            skill.m_info = def;
            list.Add(skill);
        }
        return list;
    }
}

public class Localization
{
    private static Localization m_instance;
    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    public static Localization instance => m_instance ?? (m_instance = new Localization());

    private Localization()
    {
        foreach (KeyValuePair<string, string> word in GamePrefabs.Words) AddWord(word.Key, word.Value);
    }

    private void AddWord(string key, string text)
    {
        m_translations[key] = text;
    }

    /// <summary>Replaces each $token with its word, and $1, $2... with the given words.</summary>
    public string Localize(string text, params string[] words)
    {
        string result = Regex.Replace(text, @"\$([A-Za-z][A-Za-z0-9_]*)", m => m_translations.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Groups[1].Value);
        for (int i = 0; i < words.Length; i++)
        {
            result = result.Replace("$" + (i + 1), Localize(words[i]));
        }
        return result;
    }

    public string Localize(string text)
    {
        return Localize(text, new string[0]);
    }
}
