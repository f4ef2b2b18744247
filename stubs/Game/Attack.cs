// Stand-in for the game's Attack: the generic part of an attack (start, trigger, melee hits,
// projectile bursts, consuming the item, stop). Plain stand-in: no throwing rules of any mod.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Attack
{
    public enum AttackType { Horizontal, Vertical, Projectile, None, Area, TriggerProjectile }

    /// <summary>Time from the start to the animation's hit event, and to the end of the animation.</summary>
    private const float TriggerTime = 0.06f;
    private const float AttackDuration = 0.5f;

    public AttackType m_attackType = AttackType.Horizontal;
    public string m_attackAnimation = "";
    public float m_attackStamina = 20f;
    public float m_attackHitNoise = 10f;
    public float m_damageMultiplier = 1f;
    public float m_forceMultiplier = 1f;
    public float m_staggerMultiplier = 1f;
    public float m_attackRange = 1.5f;
    public float m_attackHeight = 1f;
    public float m_attackAngle = 90f;
    public bool m_consumeItem;
    public GameObject m_attackProjectile;
    public float m_projectileVel = 10f;
    public float m_projectileAccuracy = 10f;
    public float m_projectileAccuracyMin = 20f;
    public bool m_skillAccuracy;
    public float m_launchAngle;
    public int m_projectiles = 1;
    public bool m_useCharacterFacing = true;
    public Skills.SkillType m_specialHitSkill;
    public DestructibleType m_specialHitType;

    private int m_attackChainLevels;
    private Humanoid m_character;
    private Rigidbody m_body;
    private ZSyncAnimation m_zanim;
    private CharacterAnimEvent m_animEvent;
    private VisEquipment m_visEquipment;
    private ItemDrop.ItemData m_weapon;
    private float m_time;
    private bool m_triggered;
    private bool m_attackDone;
    private bool m_wasInAttack;

    public Attack Clone() { return (Attack)MemberwiseClone(); }

    public ItemDrop.ItemData GetWeapon() { return m_weapon; }

    public bool IsDone() { return m_attackDone; }

    /// <summary>
    /// The stub ignores previousAttack, timeSinceLastAttack and attackDrawPercentage, and never
    /// checks or spends m_attackStamina. The game's Attack.Start refuses an attack without enough
    /// stamina and uses the previous attack for chains.
    /// </summary>
    public bool Start(Humanoid character, Rigidbody body, ZSyncAnimation zanim, CharacterAnimEvent animEvent, VisEquipment visEquipment,
        ItemDrop.ItemData weapon, Attack previousAttack, float timeSinceLastAttack, float attackDrawPercentage)
    {
        if (string.IsNullOrEmpty(m_attackAnimation)) return false;
        // A weapon with an ammo type (the tankard's mead) needs that ammo in the inventory.
        if (!string.IsNullOrEmpty(weapon.m_shared.m_ammoType)
            && character.GetInventory().GetAllItems().Find(i => i != weapon && i.m_shared.m_ammoType == weapon.m_shared.m_ammoType) == null) return false;
        m_character = character;
        m_body = body;
        m_zanim = zanim;
        m_animEvent = animEvent;
        m_visEquipment = visEquipment;
        m_weapon = weapon;
        m_time = 0f;
        m_triggered = false;
        m_attackDone = false;
        m_wasInAttack = true;
        weapon.m_shared.m_startEffect.Create(character.transform.position, character.transform.rotation, character.transform);
        m_zanim.SetTrigger(m_attackAnimation);
        return true;
    }

    /// <summary>Advances the attack; the hit event comes a moment after the start.</summary>
    public void Update(float dt)
    {
        m_time += dt;
        // The hit fires after the fixed TriggerTime. In the game, the animation's hit event calls
        // OnAttackTrigger instead.
        if (!m_triggered && m_time >= TriggerTime)
        {
            m_triggered = true;
            OnAttackTrigger();
        }
        if (m_time >= AttackDuration) m_attackDone = true;
    }

    public void OnAttackTrigger()
    {
        if (m_character == null) return;
        if (m_attackType == AttackType.Projectile) ProjectileAttackTriggered();
        else DoMeleeAttack();
        m_weapon.m_shared.m_triggerEffect.Create(m_character.transform.position, m_character.transform.rotation, m_character.transform);
        if (m_consumeItem) ConsumeItem();
    }

    public void Stop()
    {
        if (m_wasInAttack && m_zanim != null) m_zanim.SetTrigger("attack_abort");
        m_wasInAttack = false;
    }

    private HitData CreateHitData()
    {
        HitData hitData = new HitData();
        hitData.m_damage = m_weapon.GetDamage();
        hitData.m_damage.Modify(m_damageMultiplier * m_character.GetRandomSkillFactor(m_weapon.m_shared.m_skillType));
        hitData.m_pushForce = m_weapon.m_shared.m_attackForce * m_forceMultiplier;
        hitData.m_staggerMultiplier = m_staggerMultiplier;
        hitData.m_skill = m_weapon.m_shared.m_skillType;
        hitData.m_skillLevel = m_character.GetSkillLevel(m_weapon.m_shared.m_skillType);
        hitData.m_attacker = m_character;
        return hitData;
    }

    /// <summary>
    /// Hits every other character within range and angle, by distance alone. Unlike the game's
    /// melee attack, it uses no physics casts and does not hit terrain or other objects.
    /// </summary>
    private void DoMeleeAttack()
    {
        Transform me = m_character.transform;
        foreach (Character target in Character.GetAllCharacters())
        {
            if (target == m_character) continue;
            Vector3 offset = target.transform.position - me.position;
            if (offset.magnitude > m_attackRange + 0.5f) continue;
            if (m_attackAngle < 180f && Vector3.Angle(me.forward, offset) > Mathf.Max(m_attackAngle, 45f) / 2f) continue;
            HitData hitData = CreateHitData();
            hitData.m_point = target.transform.position + Vector3.up;
            hitData.m_dir = offset.normalized;
            m_character.GetSEMan().ModifyAttack(m_weapon.m_shared.m_skillType, ref hitData);
            target.Damage(hitData);
            m_weapon.m_shared.m_hitEffect.Create(hitData.m_point, Quaternion.identity);
            m_character.RaiseSkill(m_weapon.m_shared.m_skillType, 1f);
        }
    }

    private void ProjectileAttackTriggered()
    {
        FireProjectileBurst();
    }

    private void FireProjectileBurst()
    {
        if (m_attackProjectile == null) return;
        HitData hitData = CreateHitData();
        hitData.m_ranged = true;
        m_character.GetSEMan().ModifyAttack(m_weapon.m_shared.m_skillType, ref hitData);

        Transform me = m_character.transform;
        Vector3 spawnPoint = me.position + Vector3.up * 1.4f + me.forward * 0.5f;
        Vector3 aim = me.forward;
        aim = Quaternion.AngleAxis(m_launchAngle, Vector3.Cross(Vector3.up, aim)) * aim;
        float accuracy = m_projectileAccuracy;
        if (m_skillAccuracy)
        {
            accuracy = Mathf.Lerp(m_projectileAccuracyMin, m_projectileAccuracy, m_character.GetSkillFactor(m_weapon.m_shared.m_skillType));
        }
        for (int i = 0; i < m_projectiles; i++)
        {
            Vector3 dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-accuracy, accuracy), Vector3.up)
                * Quaternion.AngleAxis(UnityEngine.Random.Range(-accuracy, accuracy), me.right) * aim;
            GameObject go = UnityEngine.Object.Instantiate(m_attackProjectile, spawnPoint, Quaternion.LookRotation(dir));
            m_weapon.m_lastProjectile = go;
            go.GetComponent<Projectile>().Setup(m_character, dir * m_projectileVel, m_attackHitNoise, hitData, m_weapon, null);
        }
    }

    /// <summary>Takes one from the weapon's stack, or unequips and removes the last one.</summary>
    private void ConsumeItem()
    {
        Inventory inventory = m_character.GetInventory();
        if (m_weapon.m_stack > 1)
        {
            inventory.RemoveItem(m_weapon, 1);
        }
        else
        {
            m_character.UnequipItem(m_weapon, false);
            inventory.RemoveItem(m_weapon);
        }
    }
}
