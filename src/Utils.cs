/*
 * Stateless helpers shared across the mod: they clamp numbers and parse enums with fallbacks,
 * strip Unity's clone suffix, register and read localized skill_ keys, and look up players,
 * characters, peers, prefabs and icons. Others find scene objects of a type near a point, measure
 * ground height and water depth by raycast, walk transform hierarchies and copy fields by
 * reflection. Each helper reads the game singletons (ObjectDB, ZNet, ZoneSystem, Localization) at
 * call time, so those must exist when it is called.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;

namespace soldavex.ValheimMods
{
    class Utils
    {
        /// <summary>
        /// Parsing ignores case and falls back to enumDefault on any failure, null included; a
        /// numeric string parses even when it matches no defined member.
        /// </summary>
        public static TEnum Guardrails<TEnum>(string value, TEnum enumDefault) where TEnum : struct
        {   
            if(Enum.TryParse<TEnum>(value, true, out TEnum levelEnum))
                return levelEnum;
            else
                return enumDefault;
        }
        /// <summary>
        /// Clamps into [lbound, ubound], e.g. (12, 0, 10) gives 10 and (-3, 0, 10) gives 0; if
        /// lbound exceeds ubound, values below lbound still return lbound.
        /// </summary>
        public static int Guardrails(int value, int lbound, int ubound)
        {
            if(value < lbound)
                return lbound;
            else if(value > ubound)
                return ubound;
            else 
                return value;
        }
        /// <summary>
        /// Same clamp for floats; a NaN value fails both comparisons and comes back unchanged.
        /// </summary>
        public static float Guardrails(float value, float lbound, float ubound)
        {
            if(value < lbound)
                return lbound;
            else if(value > ubound)
                return ubound;
            else 
                return value;
        }
        /// <summary>
        /// Cuts at the first "(Clone)" that Unity appends to instantiated copies, so "Axe(Clone)"
        /// becomes "Axe" and anything after the marker is dropped; a name lacking the marker or
        /// starting with it (index 0) is returned whole.
        /// </summary>
        public static string UnClonifiedName(string name) {
            int sub = name.IndexOf("(Clone)");
            if (sub >= 1)
                return name.Substring(0, sub);
            else
                return name;
        }

        public static void SetTranslator(int id, string idText) 
        {
            // AddWord is fetched as a non-public instance method and invoked on the Localization
            // singleton, registering idText under the key skill_{id}.
            var miAddWord = typeof(Localization).GetMethod("AddWord", BindingFlags.Instance | BindingFlags.NonPublic);
            miAddWord.Invoke(Localization.instance, new object[] { $"skill_{id}", idText});
        }

        public static string GetTranslated(int id) 
        {
            Logging.GetLogger().Debug($"Got translation for id {id} to {Localization.instance.Localize($"skill_{id}")}");
            // The interpolation yields "$skill_{id}", e.g. "$skill_7"; Localize translates
            // $-prefixed tokens, which pairs this with the key SetTranslator registers, whereas
            // the debug line above passes the key without "$".
            return Localization.instance.Localize($"${"skill_" + id.ToString()}");
        }

        /// <summary>
        /// Returns null when the name is not an ObjectDB item prefab or the prefab has no ItemDrop.
        /// </summary>
        public static Sprite GetPrefabIcon(string prefabName) {
            Sprite prefabIcon = null;
            var prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            if(prefab != null) {
                ItemDrop drop;
                if(prefab.TryGetComponent<ItemDrop>(out drop)) {
                    prefabIcon = drop.m_itemData.GetIcon();
                }
            }

            return prefabIcon;
        }

        /// <summary>
        /// Linear scan over the current players; the first ZDOID match wins, null if none.
        /// </summary>
        public static Player GetPlayerByZDOID(ZDOID zid)
        {
            foreach (Player player in Player.GetAllPlayers())
            {
                if (player.GetZDOID().Equals(zid))
                {
                    return player;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches against ZDOID.ToString(), so cid must be in exactly that textual form.
        /// </summary>
        public static Character GetCharacterByZDOID(string cid)
        {
            foreach (Character character in Character.GetAllCharacters())
            {
                if (character.GetZDOID().ToString().Equals(cid))
                {
                    return character;
                }
            }

            return null;
        }

        public static Character GetCharacterByZDOID(ZDOID cid)
        {
            foreach (Character character in Character.GetAllCharacters())
            {
                if (character.GetZDOID().Equals(cid))
                {
                    return character;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by reference equality of each peer's ZRpc; null when the RPC belongs to no
        /// current peer.
        /// </summary>
        public static ZNetPeer GetPeerByRPC(ZRpc rpc)
        {
            foreach(var conn in ZNet.instance.GetPeers())
            {
                if(conn.m_rpc == rpc)
                {
                    return conn;
                }
            }

            return null;
        }

        /// <summary>
        /// Each found object is cast to Component to reach its GameObject, so t must derive from
        /// Component or the cast throws; Unity's FindObjectsOfType skips inactive objects.
        /// </summary>
        public static List<GameObject> GetGameObjectsOfType(System.Type t) {
            List<GameObject> instances = new List<GameObject>();
            var objs = UnityEngine.Object.FindObjectsOfType(t);
            foreach(var o in objs) {
                instances.Add(((Component)o).gameObject);
            }

            return instances;
        }

        public static GameObject GetClosestGameObjectOfType(System.Type t, Vector3 point, float radius) {
            var goList = GetGameObjectsOfTypeInRangeByDistance(t, point, radius);
            // Takes the head of the distance-sorted list; the callee returns null rather than an
            // empty list when nothing is in range, which this null check relies on.
            return goList != null ? goList[0]: null;
        }

        /// <summary>
        /// Pairs each in-range object with its distance to point and sorts ascending, so index 0 is
        /// the closest.
        /// </summary>
        public static List<GameObject> GetGameObjectsOfTypeInRangeByDistance(System.Type t, Vector3 point, float radius)
        {
            var goList = new List<KeyValuePair<GameObject, float>>();
            var goOfType = GetGameObjectsOfTypeInRange(t, point, radius);
            if(goOfType.Count > 0) {
                foreach(var go in goOfType)
                {
                    goList.Add(new KeyValuePair<GameObject, float>(go, Vector3.Distance(go.transform.position, point)));
                }
                goList.Sort((pair1,pair2) => pair1.Value.CompareTo(pair2.Value));
                return goList.ConvertAll(x => x.Key);
            } else {
                return null;
            }
        }

        public static List<GameObject> GetGameObjectsOfTypeInRange(System.Type t, Vector3 point, float radius)
        {
            // Strict <, so an object exactly radius away is excluded; every object of the type in
            // the scene is scanned on each call.
            return Utils.GetGameObjectsOfType(t).Where(x => Vector3.Distance(x.transform.position, point) < radius).ToList();
        }


        /// <summary>
        /// Positive when the ground lies below the water surface, e.g. water level 30 over ground
        /// at 26 gives 4; negative on land, and a point with no solid hit counts the ground as 0.
        /// </summary>
        public static float GetPointDepth(Vector3 p)
        {
            return ZoneSystem.instance.m_waterLevel - GetSolidHeight(p);
        }

        /// <summary>
        /// Splits on one character, drops empty pieces and trims each, e.g. "a, b,,c" with ','
        /// gives [a, b, c].
        /// </summary>
        public static List<string> GetDelimitedStringAsList(string delimitedString, char delimiter)
        {
            List<string> tags = new List<string>();
            foreach(string t in delimitedString.Split(new char[] {delimiter}, System.StringSplitOptions.RemoveEmptyEntries))
                tags.Add(t.Trim());

            return tags;
        }

        public static float GetSolidHeight(Vector3 p)
        {
            // m_solidRayMask is read from ZoneSystem through Traverse reflection and unboxed to
            // int as the raycast layer mask.
            var solidRayMask = (int)Traverse.Create(ZoneSystem.instance).Field("m_solidRayMask").GetValue();

            float num = 0f;

            // Starting 1000 above p and casting 2000 down covers heights from p.y+1000 to
            // p.y-1000, wherever p sits relative to the ground.
            p.y += 1000f;
            RaycastHit hit;
            // A hit on a collider attached to a Rigidbody is treated like a miss: the height stays
            // 0 and no further hit is sought.
            if (Physics.Raycast(p, Vector3.down, out hit, 2000f, solidRayMask) && hit.collider.attachedRigidbody == null)
            {
                num = hit.point.y;
            }

            return num;
        }

        /// <summary>
        /// Depth-first: each child is tested, then its whole subtree, before the next sibling, so
        /// the first match in that order wins; aParent itself is never compared.
        /// </summary>
        public static Transform FindChild(Transform aParent, string aName)
        {
            foreach(Transform child in aParent)
            {
                if (child.name == aName)
                {
                    return child;
                }
                Transform found = FindChild(child, aName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs to the root of the hierarchy; a transform with no parent is returned as is.
        /// </summary>
        public static Transform FindParent(Transform go)
        {
            while (go.parent != null)
            {
                go = go.parent;
            }

            return go;
        }

        /// <summary>
        /// ObjectDB item prefabs are tried first, then ZNetScene prefabs; the ?. makes the fallback
        /// yield null when no ZNetScene exists.
        /// </summary>
        public static GameObject GetPrefab(string prefabName)
        {
            GameObject prefabObj = ObjectDB.instance.GetItemPrefab(prefabName);
            Logging log = Logging.GetLogger();

            if(prefabObj != null) {
                log.Debug($"Found {prefabName} in ObjectDB");
            } else {
                prefabObj = ZNetScene.instance?.GetPrefab(prefabName);
                if(prefabObj != null) {
                    log.Debug($"Found {prefabName} in Scene");
                }
            }

            return prefabObj;
        }

        // Since we don't know what the component is, we need to pass the original around as a component
        public static bool CopyComponentToGameObject(Component original, ref GameObject destination)
        {
            Logging log = Logging.GetLogger();
            System.Type type = original.GetType();
            log.Debug($"Original Type is {type}");
            log.Debug($"Destination GameObject " + destination?.name);
            // An existing component of the same type on destination is reused and overwritten,
            // otherwise one is added; a failed add leaves null and returns false below.
            Component copy = destination.GetComponent(type);
            if (copy == null) copy = destination.AddComponent(type);
            if (copy == null)
            {
                log.Debug("Destination component is null");
                return false;
            }
            // Copies every field of the runtime type, public and non-public, by plain assignment,
            // so reference-type fields end up shared between original and copy; static fields are
            // rewritten with their own value, and properties are not copied.
            var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            var fields = type.GetFields(bindingFlags);
            foreach (var field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }

            return true;
        }

        public static bool CopyObject(object original, object target)
        {
            Logging log = Logging.GetLogger();
            Type origType = original.GetType();
            Type targetType = target.GetType();

            if(origType == null) {
                log.Warning("Copy Object: Source object is null");
                return false;
            }

             if(targetType == null) {
                log.Warning("Copy Object: Destination object is null");
                return false;
            }

            // Only exact runtime type equality passes; a derived type is refused.
            if(targetType != origType) {
                log.Warning("Copy Object: Source and destination components are different types");
                return false;
            }

            // The same shallow field-by-field copy as CopyComponentToGameObject, applied onto an
            // existing target.
            var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            var fields = origType.GetFields(bindingFlags);
            foreach (var field in fields)
            {
                field.SetValue(target, field.GetValue(original));
            }

            return true;
        }
    }
}
