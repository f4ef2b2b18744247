// Stand-in for the Unity engine (UnityEngine): the frame loop the host program drives (stand-in only API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static bool s_InStep;

        // Stand-in only: turns an inactive object into a prefab asset, as the game's content is: active,
        // yet never awake, updated or found; its clones are live objects.
        public static void MakePrefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                s_Live.Remove(t.m_GameObject);
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        s_Behaviours.Remove(mb);
                    }
                }
            }
            go.m_ActiveSelf = true;
        }

        // Runs one frame of 0.02 s.
        public static void Step()
        {
            s_InStep = true;
            try
            {
                // Each frame adds exactly FrameTime of game time. In Unity, deltaTime follows the
                // real time the frame took.
                Time.Advance(FrameTime);
                MonoBehaviour[] behaviours = s_Behaviours.ToArray();

                foreach (MonoBehaviour mb in behaviours)
                {
                    if (CanRun(mb) && !mb.m_Started)
                    {
                        mb.m_Started = true;
                        Messages.Send(mb, "Start");
                    }
                }
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (CanRun(mb) && mb.m_Started)
                    {
                        // FixedUpdate runs exactly once per Step here. Unity runs it zero or more
                        // times per frame to keep pace with fixedDeltaTime.
                        Messages.Send(mb, "FixedUpdate");
                    }
                }
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (CanRun(mb) && !mb.m_Started)
                    {
                        mb.m_Started = true;
                        Messages.Send(mb, "Start");
                    }
                    if (CanRun(mb))
                    {
                        Messages.Send(mb, "Update");
                    }
                }
                foreach (Coroutine c in s_Coroutines.ToArray())
                {
                    if (c.m_Done)
                    {
                        continue;
                    }
                    MonoBehaviour owner = c.m_Owner;
                    if (owner.m_Destroyed || owner.m_GameObject.m_Destroyed)
                    {
                        c.Stop();
                        continue;
                    }
                    if (owner.m_PendingDestroy || owner.m_GameObject.m_PendingDestroy || !owner.m_GameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (c.IsReady())
                    {
                        c.Advance();
                    }
                }
                s_Coroutines.RemoveAll(c => c.m_Done);
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (CanRun(mb) && mb.m_Started)
                    {
                        Messages.Send(mb, "LateUpdate");
                    }
                }
                FlushDestroys();
            }
            finally
            {
                s_InStep = false;
                Input.EndFrame();
            }
        }

        // Destroys every live object (running OnDisable/OnDestroy); used when the host quits.
        public static void Shutdown()
        {
            FlushDestroys();
            foreach (GameObject go in s_Live.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_Live.ToArray())
            {
                DestroyNow(go);
            }
            s_Live.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
        }

        private static bool CanRun(MonoBehaviour mb)
        {
            return mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed && !mb.m_PendingDestroy
                && !mb.m_GameObject.m_PendingDestroy && mb.m_GameObject.activeInHierarchy;
        }

        // Activation -------------------------------------------------------------------

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        // The object just became active in hierarchy: Awake/OnEnable on it and its active descendants.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    AwakeAndEnable(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && child.m_GameObject.activeInHierarchy)
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        // The object just became inactive in hierarchy: OnDisable and stop coroutines on it and its descendants.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    if (mb.m_EnableCalled)
                    {
                        mb.m_EnableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                    StopCoroutinesOf(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        // Destroy ----------------------------------------------------------------------

        internal static void RequestDestroy(Object obj)
        {
            if (obj is null || obj.m_Destroyed || obj.m_PendingDestroy)
            {
                return;
            }
            // A Destroy called outside Step takes effect at once here. Unity always defers
            // destruction until after the current update loop.
            if (!s_InStep)
            {
                DestroyNow(obj);
                return;
            }
            obj.m_PendingDestroy = true;
            if (obj is GameObject go)
            {
                MarkPending(go);
            }
            s_PendingDestroy.Add(obj);
        }

        private static void MarkPending(GameObject go)
        {
            go.m_PendingDestroy = true;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                MarkPending(child.m_GameObject);
            }
        }

        private static void FlushDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                obj.m_PendingDestroy = false;
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_EnableCalled)
                    {
                        mb.m_EnableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                    if (mb.m_Awoken)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                    StopCoroutinesOf(mb);
                    s_Behaviours.Remove(mb);
                }
                c.m_Destroyed = true;
                c.m_GameObject?.m_Components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    Messages.Send(obj, "OnDisable");
                    Messages.Send(obj, "OnDestroy");
                }
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            var tree = new List<GameObject>();
            Collect(root, tree);
            if (root.activeInHierarchy)
            {
                foreach (GameObject go in tree)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_EnableCalled && !mb.m_Destroyed)
                        {
                            mb.m_EnableCalled = false;
                            Messages.Send(mb, "OnDisable");
                        }
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                }
            }
            Transform t = root.m_Transform;
            if (t.m_Parent is not null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            foreach (GameObject go in tree)
            {
                go.m_Destroyed = true;
                go.m_PendingDestroy = false;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutinesOf(mb);
                        s_Behaviours.Remove(mb);
                    }
                }
                s_Live.Remove(go);
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (!child.m_GameObject.m_Destroyed)
                {
                    Collect(child.m_GameObject, into);
                }
            }
        }

        // Coroutines -------------------------------------------------------------------

        internal static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, mb))
                {
                    c.Stop();
                }
            }
        }
    }

    // Finds engine messages (Awake, Update, ...) by reflection and calls them, logging exceptions as Unity does.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            }
            s_Cache[(type, name)] = found;
            return found;
        }

        internal static void Send(Object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
