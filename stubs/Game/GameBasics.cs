// Stand-in for the game's small shared types: string hashing, grid positions, the world's
// network objects' ids and the destructible interface. Plain stand-in, no game rules.
using System;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>A hash of the text that stays the same across runs and machines.</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int hash1 = 5381;
            int hash2 = hash1;
            for (int i = 0; i < str.Length; i += 2)
            {
                hash1 = ((hash1 << 5) + hash1) ^ str[i];
                if (i == str.Length - 1) break;
                hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
            }
            return hash1 + hash2 * 1566083941;
        }
    }
}

[Serializable]
public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public override string ToString() { return $"({x}, {y})"; }
}

public struct ZDOID : IEquatable<ZDOID>
{
    public static ZDOID None = new ZDOID(0, 0);
    public long UserID;
    public uint ID;

    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public bool Equals(ZDOID other) { return UserID == other.UserID && ID == other.ID; }
    public override bool Equals(object obj) { return obj is ZDOID other && Equals(other); }
    public override int GetHashCode() { return UserID.GetHashCode() ^ ID.GetHashCode(); }
    public override string ToString() { return $"{UserID}:{ID}"; }
}

public enum DestructibleType
{
    None = 0,
    Default = 1,
    Tree = 2,
    Character = 4,
    Everything = 7
}

public interface IDestructible
{
    void Damage(HitData hit);
    DestructibleType GetDestructibleType();
}

public class HitData
{
    [Serializable]
    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_chop;
        public float m_pickaxe;
        public float m_fire;
        public float m_frost;
        public float m_lightning;
        public float m_poison;
        public float m_spirit;

        public float GetTotalBlockableDamage() { return m_blunt + m_slash + m_pierce + m_fire + m_frost + m_lightning + m_poison + m_spirit; }
        public float GetTotalDamage() { return m_damage + GetTotalBlockableDamage(); }

        public void Modify(float multiplier)
        {
            m_damage *= multiplier; m_blunt *= multiplier; m_slash *= multiplier; m_pierce *= multiplier;
            m_chop *= multiplier; m_pickaxe *= multiplier; m_fire *= multiplier; m_frost *= multiplier;
            m_lightning *= multiplier; m_poison *= multiplier; m_spirit *= multiplier;
        }

        public void Add(DamageTypes other, int multiplier = 1)
        {
            m_damage += other.m_damage * multiplier; m_blunt += other.m_blunt * multiplier; m_slash += other.m_slash * multiplier;
            m_pierce += other.m_pierce * multiplier; m_chop += other.m_chop * multiplier; m_pickaxe += other.m_pickaxe * multiplier;
            m_fire += other.m_fire * multiplier; m_frost += other.m_frost * multiplier; m_lightning += other.m_lightning * multiplier;
            m_poison += other.m_poison * multiplier; m_spirit += other.m_spirit * multiplier;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "blunt {0:0.#} slash {1:0.#} pierce {2:0.#} chop {3:0.#} fire {4:0.#} frost {5:0.#} lightning {6:0.#} poison {7:0.#} spirit {8:0.#}",
                m_blunt, m_slash, m_pierce, m_chop, m_fire, m_frost, m_lightning, m_poison, m_spirit);
        }
    }

    public DamageTypes m_damage;
    public Vector3 m_point;
    public Vector3 m_dir;
    public float m_pushForce;
    public float m_staggerMultiplier = 1f;
    public Skills.SkillType m_skill;
    public float m_skillLevel;
    public Character m_attacker;
    public bool m_ranged;

    public HitData Clone() { return (HitData)MemberwiseClone(); }
    public float GetTotalDamage() { return m_damage.GetTotalDamage(); }
}
