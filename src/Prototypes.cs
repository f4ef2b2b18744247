/*
 * Builds and caches the alternative attacks and thrown-projectile objects for held items, and
 * turns a few ordinary items into usable weapons. GetSecondaryAttack picks a builder by skill and
 * item type, stamps projectile settings onto the result and caches it under the item's shared
 * name; later calls choose melee, projectile or the original attack from that cache.
 * GetProjectileizedPrefab turns a drop prefab into an inactive Projectile carrier with a trail,
 * set up by ConfigProjectileForWeapon. Weaponize rewrites an item prefab from the Club prototype
 * and registers hit effects that ConfigProjectileForWeapon prefers over filtered weapon effects.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace soldavex.ValheimMods
{
    public class Prototypes : MonoBehaviour
    {
        /// <summary>
        /// Shared trail object, built once from the flint spear projectile; each trail added
        /// afterwards is an instance of it.
        /// </summary>
        private static GameObject trailPrototype = null;
        static Logging Log = Logging.GetLogger();
        /// <summary>
        /// Attack sets per item, keyed by the item's shared m_name, so every item with the same
        /// name token shares one entry.
        /// </summary>
        static Dictionary<string, SecondaryAttacks> cachedAttacks = new Dictionary<string, SecondaryAttacks>();
        /// <summary>
        /// Hit effects registered by Weaponize, keyed by prefab name; ConfigProjectileForWeapon
        /// uses them in place of the item's own hit effects.
        /// </summary>
        static Dictionary<string, EffectList.EffectData[]> projectileEffects = new Dictionary<string, EffectList.EffectData[]>();

        /// <summary>
        /// Lowercase prefab names dropped from a weapon's hit effects when they are reused as
        /// projectile hit effects.
        /// </summary>
        static HashSet<string> effectFilters = new HashSet<string>
        {
             "fx_hit_camshake"
        };

        /// <summary>
        /// Dictionary containing the prefab prototypes for the attacks, for EM this is constructed when used
        /// </summary>
        public static Dictionary<string, AttackPrototype> attackPrototypes = new Dictionary<string, AttackPrototype>();

        /// <summary>
        /// Must run before Weaponize is called again for the same prefab, because Weaponize adds
        /// with Dictionary.Add, which throws on a duplicate key.
        /// </summary>
        public static void ResetNonWeaponEffects()
        {

            projectileEffects.Clear();
        }
        /// <summary>
        /// Afterwards IsConfigured returns false for every item and GetSecondaryAttack rebuilds on
        /// next use; projectileEffects is left as it is.
        /// </summary>
        public static void ResetCache()
        {

            attackPrototypes.Clear();
            cachedAttacks.Clear();
        }

        /// <summary>
        /// True once GetSecondaryAttack has cached a supported attack set under this shared name;
        /// unsupported items and items without a drop prefab never get one.
        /// </summary>
        public static bool IsConfigured(string itemName)
        {
            return cachedAttacks.ContainsKey(itemName);
        }
        /// <summary>
        /// Returns null when weapon or its drop prefab is null. Otherwise it works on
        /// weapon.Clone(), and that clone is what a newly made carrier holds.
        /// </summary>
        public static GameObject GetProjectileizedPrefab(ItemDrop.ItemData weapon, bool isNonWeapon = false)
        {


            var item = weapon?.Clone();

            GameObject prefab = item?.m_dropPrefab;

            if (prefab != null)
            {

                // When the drop prefab already has a Projectile, that prefab's own component is
                // configured in place and the prefab itself is returned.
                if (!prefab.TryGetComponent<Projectile>(out var projectile))
                {
                    //Thrown projectiles are dropped they don't need a clone
                    var pos = Player.m_localPlayer.transform;

                    // The copy is spawned 50 units above the local player, so Player.m_localPlayer
                    // must be set when this runs.
                    Vector3 position = new Vector3(pos.position.x, pos.position.y, pos.position.z);
                    position += new Vector3(0.0f, 50f, 0.0f);
                    prefab = GameObject.Instantiate(item.m_dropPrefab, position, Quaternion.identity);

                    projectile = prefab.AddComponent<Projectile>();
                    // Removes the clone suffix Unity adds to instantiated names, keeping the name
                    // equal to the prefab name that projectileEffects and GetSecondaryAttack
                    // compare against.
                    prefab.name = Utils.UnClonifiedName(prefab.name);
                    if (prefab.TryGetComponent<ItemDrop>(out var drop))
                    {
                        // Points the copy's ItemDrop at the cloned data rather than the prefab's
                        // own.
                        drop.m_itemData = item;

                    }

                    AddTrail(prefab, Cfg.forceSimpleTrail.Value);         

                    //Not going to serialize the clone to the world
                    prefab.SetActive(false);
                }

                // Runs in both branches, so a prefab configured by an earlier call gets its
                // settings written again.
                ConfigProjectileForWeapon(projectile, item, isNonWeapon);
            }
            return prefab;
        }

        /// <summary>
        /// Adds a trail child to go. With useSimpleTrail, or when no prototype instance can be
        /// made, a TrailRenderer is added to go itself instead.
        /// </summary>
        public static void AddTrail(GameObject go, bool useSimpleTrail = false)
        {
            if (go == null)
            {
                Log.Warning($"GameObject for Trail is null");
                return;
            }

            if(useSimpleTrail)
            {
                AddSimpleTrail(go);
                return;
            }

            GameObject child = null;
            // An exception here, for example when the flint spear prefab or its trail child cannot
            // be found, is only logged and leaves go without a trail.
            try
            {
                // Instantiates the flint spear projectile and moves its "trail" child under a new
                // root, which is then kept as the shared prototype; the rest of the clone is destroyed.
                if (trailPrototype == null)
                {
                    var source = Utils.GetPrefab("flintspear_projectile");

                    var clone = GameObject.Instantiate(source);
                    var trailSource = clone.transform.Find("trail");
                    trailPrototype = new GameObject("trail");
                    trailSource.transform.parent = trailPrototype.transform;
                    trailSource.localPosition = new Vector3(0, 0, 0);
                    GameObject.Destroy(clone);
                }
                if (trailPrototype != null)
                    child = GameObject.Instantiate(trailPrototype);

                if (child != null)
                {
                    // worldPositionStays false keeps the instance's local position, which is zero
                    // from the prototype root, so the trail sits at go's origin.
                    child.transform.SetParent(go.transform, false);
                }
                else
                {
                    Log.Warning("Using simple trail");

                    AddSimpleTrail(go);

                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }
        }

        /// <summary>
        /// Gives a fixed thin white trail: 0.02 wide at both ends, 0.5 seconds long, a new point
        /// every 0.5 units, and no shadows.
        /// </summary>
        private static void AddSimpleTrail(GameObject go)
        {
            Log.Debug("Adding Simple Trail");
            var tr = go.AddComponent<TrailRenderer>();

            if (tr == null)
            {
                Log.Warning("Unable to create simple trail");
                return;
            }

            tr.emitting = true;
            tr.startWidth = 0.02f;
            tr.endWidth = 0.02f;
            tr.allowOcclusionWhenDynamic = true;
            tr.shadowCastingMode = ShadowCastingMode.Off;
            tr.minVertexDistance = 0.5f;
            tr.time = 0.5f;
            // Reading tr.material gives this renderer its own material instance, so the colour
            // change touches only this trail.
            tr.material.color = Color.white;
            tr.enabled = true;
        }

        /// <summary>
        /// Caches by prefab name. Null results (missing prefab or ItemDrop) are not cached, so
        /// those lookups repeat on every call. ObjectDB.instance must already be loaded.
        /// </summary>
        public static AttackPrototype GetAttackPrototype(string prefabName)
        {
            Log.Debug("GetAttackPrototype for " + prefabName);
            if (attackPrototypes.TryGetValue(prefabName, out var prototype))
            {
                return prototype;
            }

            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);

            if (prefab == null)
            {
                Log.Debug("Missing prefab " + prefabName);
                return null;
            }

            if (!prefab.TryGetComponent<ItemDrop>(out var component))
            {
                Log.Debug("Missing prefab ItemDrop for " + prefabName);
                return null;
            }

            prototype = new AttackPrototype();

            prototype.item = component.m_itemData;


            // Both attacks are cloned so that builders edit the copies; m_animEvent is private and
            // is read through Harmony's Traverse.
            if (prototype.item.m_shared.m_secondaryAttack != null)
            {
                prototype.secondaryAttack = prototype.item.m_shared.m_secondaryAttack.Clone();
                prototype.secondaryAnimationEvent = Traverse.Create(prototype.secondaryAttack).Field("m_animEvent").GetValue<CharacterAnimEvent>();
            }

            if (prototype.item.m_shared.m_attack != null)
            {
                prototype.primaryAttack = prototype.item.m_shared.m_attack.Clone();
                prototype.primaryAnimationEvent = Traverse.Create(prototype.primaryAttack).Field("m_animEvent").GetValue<CharacterAnimEvent>();
            }

            // Reached only after the TryGetValue miss above, so Add never meets an existing key.
            attackPrototypes.Add(prefabName, prototype);

            return prototype;
        }
        /// <summary>
        /// Finds a projectile only after GetSecondaryAttack has cached this item's set and its
        /// builder stored a native projectile, as SpearBuilder does.
        /// </summary>
        public static bool TryGetNativeProjectile(ItemDrop.ItemData item, out GameObject go)
        {
            go = null;
            if (cachedAttacks.TryGetValue(item.m_shared.m_name, out var attacks))
            {
                if (attacks.nativeProjectile != null)
                {
                    go = attacks.nativeProjectile;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the attack set on the first call for a shared item name, then chooses from it.
        /// With no drop prefab it returns the item's own secondary attack, and for skills or items
        /// without a builder it returns null; neither outcome is cached, so both are re-evaluated
        /// each call.
        /// </summary>
        public static Attack GetSecondaryAttack(ItemDrop.ItemData item, bool useMelee)
        {
            if (!cachedAttacks.TryGetValue(item.m_shared.m_name, out var attacks))
            {
                bool unsupported = false;

                Attack original = item.m_shared.m_secondaryAttack;


                if (item?.m_dropPrefab == null)
                {
                    Log.Info($"No drop prefab found for {item.m_shared.m_name}");
                   
                    return original;
                }

                // The change is written to the item's shared data, so it persists and routes the
                // item to the None case below. A name that contains Tankard but does not start
                // with it gets skill None and then falls into the unsupported branch.
                if (item.m_dropPrefab.name.Contains("Tankard"))
                {
                    //tankards list a skill type
                    item.m_shared.m_skillType = Skills.SkillType.None;  

                }
                Log.Debug($"Prototype GetSecondaryAttack item {item.m_shared.m_name} skill type {item.m_shared.m_skillType}");

                // Axes, swords and clubs have separate one- and two-handed builders, while magic
                // and None accept only specific prefab names. For example, a one-handed Clubs item
                // uses ClubBuilder and a two-handed one uses SledgeBuilder.
                switch (item.m_shared.m_skillType)
                {
                    case Skills.SkillType.Polearms:
                        attacks = AtgeirBuilder.GetSecondaryAttacks(item);
                        break;

                    case Skills.SkillType.Knives:

                        attacks = KnifeBuilder.GetSecondaryAttacks(item);

                        break;
                    case Skills.SkillType.Axes:
                        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon)
                        {
                            attacks = AxeBuilder2H.GetSecondaryAttacks(item);
                        }
                        else
                        {
                            attacks = AxeBuilder.GetSecondaryAttacks(item);
                        }
                        break;
                    case Skills.SkillType.Spears:

                        attacks = SpearBuilder.GetSecondaryAttacks(item);

                        break;
                    case Skills.SkillType.Swords:
                        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon)
                        {
                            attacks = SwordBuilder2H.GetSecondaryAttacks(item);
                        }
                        else
                        {
                            attacks = SwordBuilder.GetSecondaryAttacks(item);
                        }
                        break;
                    case Skills.SkillType.Clubs:

                        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon)
                        {
                            attacks = SledgeBuilder.GetSecondaryAttacks(item);

                        }
                        else
                        {
                            attacks = ClubBuilder.GetSecondaryAttacks(item);

                        }
                        break;
                    case Skills.SkillType.Blocking:

                        attacks = ShieldBuilder.GetSecondaryAttacks(item);

                        break;
                    case Skills.SkillType.ElementalMagic:
                        if (item.m_dropPrefab.name == "Wisp" || item.m_dropPrefab.name == "Eitr")
                        {
                            attacks = MagicBuilder.GetSecondaryAttacks(item);
                        }
                        else unsupported = true;
                        break;
                    case Skills.SkillType.None:
                        if (item.m_dropPrefab.name == "ChickenEgg")
                        {
                            attacks = EggBuilder.GetSecondaryAttacks(item);
                        }
                        else if (item.m_dropPrefab.name.StartsWith("Tankard"))
                        {
                            attacks = TankardBuilder.GetSecondaryAttacks(item);
                        }
                        else unsupported = true;
                        break;
                    default:

                        unsupported = true;
                        break;
                }

                // Unsupported items get null here, not their original attack.
                if (unsupported == true)
                {
                    Log.Info("Special attacks not supported for " + item.m_dropPrefab?.name);
                    return null;
                }

                // Every set that gets this far has its projectile attack forced to a plain
                // projectile type with no special hit skill or destructible type, ignoring
                // character facing.
                attacks.weapon = item;
                attacks.original = original;
                attacks.baseDurabilityDrain = item.m_shared.m_durabilityDrain;
                attacks.projectile.m_specialHitSkill = Skills.SkillType.None;
                attacks.projectile.m_specialHitType = DestructibleType.None;
                attacks.projectile.m_attackType = Attack.AttackType.Projectile;
                attacks.projectile.m_useCharacterFacing = false;

                Log.Debug("Caching weapon attack");
                // The key must match IsConfigured and TryGetNativeProjectile, which both look up
                // m_shared.m_name.
                cachedAttacks.Add(item.m_shared.m_name, attacks);
            }

            // Excluded items, and items that are neither in an active weapon group nor an active
            // weapon, get the original attack; otherwise useMelee picks melee over projectile. The
            // choice is made on every call, so exclusion changes apply without clearing the cache.
            return (!MaxAxe.IsExcluded(item) && (MaxAxe.IsActiveWeaponGroup(item) || MaxAxe.IsActiveWeapon(item))) ? (useMelee) ? attacks.melee : attacks.projectile : attacks.original;
        }



        /// <summary>
        /// Sets five stats on attack to baseAttack's value times the matching multiplier; for
        /// example, base stamina 10 with staminaMux 1.5 gives 15. item and baseAttack are not
        /// changed here, and the return value is item.Clone().
        /// </summary>
        public static ItemDrop.ItemData ConfigAttackForWeapon(Attack attack, ItemDrop.ItemData item, Attack baseAttack,
                                                                    float staminaMux = 1f, float noiseMux = 1f, float damageMux = 1f, float forceMux = 1f, float staggerMux = 1f)
        {
            attack.m_attackStamina = baseAttack.m_attackStamina * staminaMux;
            attack.m_attackHitNoise = baseAttack.m_attackHitNoise * noiseMux;
            attack.m_damageMultiplier = baseAttack.m_damageMultiplier * damageMux;
            attack.m_forceMultiplier = baseAttack.m_forceMultiplier * forceMux;
            attack.m_staggerMultiplier = baseAttack.m_staggerMultiplier * staggerMux;

            // m_attackChainLevels is private, so Traverse writes it; it ends up zero whatever
            // baseAttack held.
            Traverse.Create(attack).Field("m_attackChainLevels").SetValue(0);
            return item.Clone();

        }

        /// <summary>
        /// item.m_shared.m_hitEffect and m_secondaryAttack are read without checks, so both must be
        /// non-null.
        /// </summary>
        public static void ConfigProjectileForWeapon(Projectile projectile, ItemDrop.ItemData item, bool isNonWeapon = false)
        {
            var go = projectile.gameObject;

            // The projectile gets a list of its own, so the weapon's hit effects stay as they are.
            projectile.m_hitEffects = new EffectList();

            // Effects registered by Weaponize win. Otherwise the item's hit effects are used minus
            // effectFilters, so a list holding fx_hit_camshake and one other effect keeps only the
            // other.
            if (item.m_dropPrefab != null && projectileEffects.ContainsKey(item.m_dropPrefab.name))
            {
                projectile.m_hitEffects.m_effectPrefabs = projectileEffects[item.m_dropPrefab.name];
            }
            else
            {
                projectile.m_hitEffects.m_effectPrefabs = FilterEffectData(item.m_shared.m_hitEffect.m_effectPrefabs, effectFilters);

            }

            // Persistence is cleared only when the ZNetView is registered (IsValid); an
            // unregistered one has no ZDO to change.
            if ( go.TryGetComponent<ZNetView>(out var net) && net.IsValid())  net.GetZDO().m_persistent = false;
       
            // A kinematic body without gravity is not moved by the physics engine, and speculative
            // continuous detection still lets it register contacts.
            if (go.TryGetComponent<Rigidbody>(out var body))
            {
                Log.Debug("Setting kinematic mode");
                body.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                body.isKinematic = true;
                body.useGravity = false;
            }

            // Better dynamics use 9.81; any other setting uses 6.0.
            projectile.m_gravity = Cfg.gravity.Value == MaxAxe.Dynamics.Better ? 9.81f : 6.0f;
            projectile.m_hitNoise = item.m_shared.m_secondaryAttack.m_attackHitNoise;

            // Non-weapons neither respawn as an item on hit nor spawn anything, and their scale
            // and position are synced when they have a ZSyncTransform; weapons respawn as their
            // item.
            if (isNonWeapon)
            {
                projectile.m_respawnItemOnHit = false;
                projectile.m_spawnOnHit = null;
              

                if (projectile.gameObject.TryGetComponent<ZSyncTransform>(out var syncTransform))
                {
                    Log.Debug("Setting sync to scale");
                    syncTransform.m_syncScale = true;
                    syncTransform.m_syncPosition = true;

                }
                else
                {
                    Log.Debug(($"Item {item.m_dropPrefab?.name} does not have ZSyncTransform"));
                }
            }
            else
            {

                projectile.m_respawnItemOnHit = true;

            }
            // Shared by both cases: a point raycast, a ten-second lifetime, a spawn point one unit
            // back along z, and no random rotation.
            projectile.m_rayRadius = 0.0f;
            projectile.m_showBreakMessage = true;
            projectile.m_staticHitOnly = false;
            projectile.m_spawnOffset = new Vector3(0f, 0f, -1f);

            projectile.m_spawnRandomRotation = false;
            projectile.m_ttl = 10;
            projectile.m_doOwnerRaytest = true;


        }





        /// <summary>
        /// Returns a new array without the entries whose lowercased prefab name is in remove.
        /// Entries with no prefab are kept, and a null list gives null.
        /// </summary>
        public static EffectList.EffectData[] FilterEffectData(EffectList.EffectData[] efList, HashSet<string> remove)
        {
            List<EffectList.EffectData> efData = new List<EffectList.EffectData>();

            if (efList == null) return null;

            foreach (EffectList.EffectData data in efList)
            {
                if (!remove.Contains(data.m_prefab?.name.ToLower()))
                    efData.Add(data);
            }

            return efData.ToArray();
        }

        /// <summary>
        /// Does nothing when ObjectDB has no prefab of that name. Otherwise it changes the prefab
        /// registered in ObjectDB itself, not a copy.
        /// </summary>
        public static void Weaponize(NonWeapon weapon)
        {
            Log.Debug("Weaponize");
            GameObject item = ObjectDB.instance.GetItemPrefab(weapon.prefabName);
            if (item == null)
            {
                Log.Debug($"Skipping {weapon.prefabName}");
                return;
            }
            Transform attach = item.transform.Find("attach");

            //No new mesh for Egg, Tankard, Wisp, Eitr object, Stone has mesh, use mesh
            //z axis forward/back, x left/right
            if (attach == null)
            {
                // The new attach child sits 0.1 back on z. The item's named model child, if found,
                // is moved under it at another 0.1 back, putting the model 0.2 behind the item
                // origin.
                Log.Debug("Creating attach tranform for weapon");
                GameObject gameObject = new GameObject("attach");
                gameObject.transform.parent = item.transform;
                gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                Transform original = item.transform.Find(weapon.transformName);

                if (original != null)
                {
                    original.parent = gameObject.transform;
                    original.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                    //Required to account for new child transform
                    Traverse.Create(item.transform).Field("childCount").SetValue(1);
                }

            }

            if (item.TryGetComponent<ZSyncTransform>(out var syncTransform))
            {
                //We need this for projectized versions of small objects (e.g. Eitr)
                syncTransform.m_syncScale = true;

            }
            else
            {
                Log.Debug("No ZSyncTransform for " + weapon.prefabName);
            }

            if (item.TryGetComponent<ItemDrop>(out var drop))
            {
                var data = drop.m_itemData;
                data.m_shared.m_itemType = weapon.itemType;
                data.m_shared.m_skillType = weapon.skillType;
                // The Club prototype supplies damage modifiers, dodge and block flags and effects
                // for every non-weapon, and for Stone also its damages and attack.
                var proto = GetAttackPrototype("Club");

                // Keyed by prefab name, which is the drop prefab name ConfigProjectileForWeapon
                // looks up.
                projectileEffects.Add(weapon.prefabName, BuildEffectList(weapon.effectGroup));

                // Per-item stats; an unlisted prefab name keeps its own values apart from the
                // Club-derived fields set after the switch.
                switch (weapon.prefabName)
                {
                    case "Wisp":
                        //Allow RMB spellcast with Wisp
                        data.m_shared.m_damages.m_blunt = 0.0f;
                        data.m_shared.m_damages.m_frost = 20.0f;
                        data.m_shared.m_damages.m_fire = 20.0f;
                        data.m_shared.m_damages.m_lightning = 20.0f;
                        data.m_shared.m_damages.m_spirit = 20.0f;
                        data.m_shared.m_equipDuration = 0.2f;
                        data.m_shared.m_backstabBonus = 3.0f;
                        data.m_shared.m_blockPower = 0f;
                        data.m_shared.m_timedBlockBonus = 1f;
                        data.m_shared.m_attack.m_attackStamina = 3.0f;
                        break;
                    case "Stone":
                        data.m_shared.m_damages = proto.item.m_shared.m_damages;
                        // Attack is a reference type and primaryAttack is assigned as is, so the
                        // range of 1.5 set next also applies to the cached Club prototype until
                        // ResetCache.
                        data.m_shared.m_attack = proto.primaryAttack;
                        data.m_shared.m_attack.m_attackRange = 1.5f;
                        data.m_shared.m_equipDuration = proto.item.m_shared.m_equipDuration;
                        data.m_shared.m_backstabBonus = 3.0f;
                        data.m_shared.m_blockPower = 5f;
                        data.m_shared.m_timedBlockBonus = 1f;
                        break;
                    case "Eitr":
                        data.m_shared.m_damages.m_frost = 10.0f;
                        data.m_shared.m_damages.m_fire = 10.0f;
                        data.m_shared.m_damages.m_lightning = 10.0f;
                        data.m_shared.m_damages.m_poison = 50.0f;
                        data.m_shared.m_equipDuration = 0.2f;
                        data.m_shared.m_backstabBonus = 2.0f;
                        data.m_shared.m_blockPower = 0f;
                        data.m_shared.m_timedBlockBonus = 1f;
                        data.m_shared.m_attack.m_attackStamina = 5.0f;
                        break;
                    case "ChickenEgg":
                        data.m_shared.m_damages.m_blunt = 2.0f;
                        data.m_shared.m_equipDuration = 0.2f;
                        data.m_shared.m_backstabBonus = 1.5f;
                        data.m_shared.m_blockPower = 0f;
                        data.m_shared.m_timedBlockBonus = 1f;
                        data.m_shared.m_attack.m_attackStamina = 2.0f;
                        break;
                    default:
                        break;
                }

                data.m_shared.m_damageModifiers = proto.item.m_shared.m_damageModifiers;

                data.m_shared.m_dodgeable = proto.item.m_shared.m_dodgeable;
                data.m_shared.m_blockable = proto.item.m_shared.m_blockable;
                data.m_shared.m_blockEffect = proto.item.m_shared.m_blockEffect;

                data.m_shared.m_hitEffect = proto.item.m_shared.m_hitEffect;
                data.m_shared.m_hitTerrainEffect = proto.item.m_shared.m_hitTerrainEffect;
                data.m_shared.m_canBeReparied = false;
                Log.Debug("Weaponized " + weapon.prefabName);
            }
        }


        /// <summary>
        /// Makes one EffectData per name in the group. m_scale is set only when the group's scale
        /// differs from 1.0, so 1.0 gives false and 0.5 gives true.
        /// </summary>
        private static EffectList.EffectData[] BuildEffectList(EffectGroup effectGroup)
        {
            List<EffectList.EffectData> efData = new List<EffectList.EffectData>();

            foreach (string effect in effectGroup.effects)
            {
                efData.Add(Effectorizer(effect,
                                true, -1, false, false, false, false, effectGroup.scale != 1.0f));
            }

            return efData.ToArray();
        }

        /// <summary>
        /// Looks the prefab up by name. Unless the caller overrides them, the effect is enabled
        /// with variant -1, no attachment, no inherited rotation or scale, and no child transform.
        /// </summary>
        private static EffectList.EffectData Effectorizer(
                        string effectName,
                        bool enabled = true,
                        int variant = -1,
                        bool attach = false,
                        bool inheritParentRotation = false,
                        bool inheritParentScale = false,
                        bool randomRotation = false,
                        bool scale = false,
                        string childTransform = null)
        {
            EffectList.EffectData eff = new EffectList.EffectData();

            eff.m_prefab = Utils.GetPrefab(effectName);
            eff.m_enabled = enabled;
            eff.m_variant = variant;
            eff.m_attach = attach;
            eff.m_inheritParentRotation = inheritParentRotation;
            eff.m_inheritParentScale = inheritParentScale;
            eff.m_randomRotation = randomRotation;
            eff.m_scale = scale;
            eff.m_childTransform = childTransform;
            return eff;
        }

    }
}
