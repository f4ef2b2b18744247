// Stand-in for the game's Projectile: flight under gravity over a flat ground at height 0, hits on
// creatures near its path, hit effects and the item it drops. Plain stand-in, no mod rules.
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float m_gravity;
    public float m_rayRadius;
    public float m_ttl = 4f;
    public float m_hitNoise = 50f;
    public float m_rotateVisual;
    public GameObject m_visual;
    public bool m_dodgeable;
    public bool m_blockable;
    public bool m_respawnItemOnHit;
    public bool m_showBreakMessage;
    public bool m_staticHitOnly;
    public bool m_spawnRandomRotation;
    public bool m_doOwnerRaytest;
    public Vector3 m_spawnOffset = Vector3.zero;
    public GameObject m_spawnOnHit;
    public EffectList m_hitEffects = new EffectList();
    public Skills.SkillType m_specialHitSkill;
    public DestructibleType m_specialHitType;

    private ZNetView m_nview;
    private Character m_owner;
    private Vector3 m_vel = Vector3.zero;
    private HitData m_originalHitData;
    private ItemDrop.ItemData m_spawnItem;
    private bool m_didHit;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
    }

    public Vector3 GetVelocity() { return m_vel; }

    public void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemDrop.ItemData item, ItemDrop.ItemData ammo)
    {
        m_owner = owner;
        m_vel = velocity;
        if (hitNoise >= 0f) m_hitNoise = hitNoise;
        m_originalHitData = hitData;
        m_spawnItem = item;
        transform.rotation = Quaternion.LookRotation(m_vel);
    }

    private void FixedUpdate()
    {
        if (m_didHit) return;
        float dt = Time.fixedDeltaTime;
        m_ttl -= dt;
        if (m_ttl <= 0f)
        {
            ZNetScene.instance.Destroy(gameObject);
            return;
        }
        m_vel += Vector3.down * (m_gravity * dt);
        Vector3 from = transform.position;
        Vector3 to = from + m_vel * dt;
        transform.position = to;
        UpdateRotation(dt);

        // Hits are found by sampling the step's midpoint and end against each living character
        // other than the owner, not by the physics casts the game's Projectile uses: with
        // m_rayRadius 0.1 and m_radius 0.5, a sample counts within 0.6 horizontally and between
        // 0.2 below the character's position and m_height above it.
        foreach (Character character in Character.GetAllCharacters())
        {
            if (character == m_owner || character.IsDead()) continue;
            for (float f = 0.5f; f <= 1f; f += 0.5f)
            {
                Vector3 p = Vector3.Lerp(from, to, f);
                Vector3 c = character.transform.position;
                Vector3 flat = new Vector3(p.x - c.x, 0f, p.z - c.z);
                if (flat.magnitude <= character.m_radius + m_rayRadius && p.y >= c.y - 0.2f && p.y <= c.y + character.m_height)
                {
                    OnHit(character.GetComponent<Collider>(), p, false, -m_vel.normalized);
                    return;
                }
            }
        }
        if (to.y <= 0f)
        {
            transform.position = new Vector3(to.x, 0f, to.z);
            OnHit(null, transform.position, false, Vector3.up);
        }
    }

    private void UpdateRotation(float dt)
    {
        if (m_vel.magnitude > 0.001f) transform.rotation = Quaternion.LookRotation(m_vel);
        if (m_visual != null && m_rotateVisual != 0f) m_visual.transform.Rotate(new Vector3(m_rotateVisual * dt, 0f, 0f));
    }

    private void OnHit(Collider collider, Vector3 hitPoint, bool water, Vector3 normal)
    {
        m_didHit = true;
        GameObject hitObject = collider ? FindHitObject(collider) : null;
        IDestructible destructible = hitObject ? hitObject.GetComponent<IDestructible>() : null;
        if (destructible != null && m_originalHitData != null)
        {
            HitData hitData = m_originalHitData.Clone();
            hitData.m_point = hitPoint;
            hitData.m_dir = m_vel.normalized;
            destructible.Damage(hitData);
        }
        m_hitEffects.Create(hitPoint, Quaternion.identity);
        if (m_spawnOnHit != null) Instantiate(m_spawnOnHit, hitPoint, Quaternion.identity);
        if (m_respawnItemOnHit && m_spawnItem != null && m_spawnItem.m_dropPrefab != null)
        {
            Vector3 ground = new Vector3(hitPoint.x, 0f, hitPoint.z);
            m_spawnItem.m_dropPrefab.GetComponent<ItemDrop>().DropItem(m_spawnItem, 0, ground, transform.rotation);
        }
        ZNetScene.instance.Destroy(gameObject);
    }

    /// <summary>The object that owns the collider: its topmost object with a network view.</summary>
    public static GameObject FindHitObject(Collider collider)
    {
        ZNetView view = collider.GetComponentInParent<ZNetView>();
        return view != null ? view.gameObject : collider.gameObject;
    }
}
