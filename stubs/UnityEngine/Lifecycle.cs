// Part of the Unity engine stand-in (stubs/UnityEngine): the live objects and the calls the engine
// makes on scripts. A script's messages are its own methods found by name (any visibility, the most
// derived first, without parameters): Awake when its GameObject is first active in the scene,
// OnEnable/OnDisable when it becomes enabled-and-active or stops being so, Start once before its first
// Update (an IEnumerator Start runs as a coroutine), Update and LateUpdate each frame, OnDestroy when
// it is destroyed after having been awake. An exception thrown by a script is logged and the engine
// goes on, as in Unity (see PlayerLoop.ScriptExceptions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        // Live GameObjects and scripts in creation order; destroyed ones leave at the next Sweep.
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_TimedDestroy = new List<KeyValuePair<Object, float>>();

        // ---- registry ----

        internal static void Register(GameObject go) { s_GameObjects.Add(go); }

        // Live GameObjects, scene and asset, active or not. Safe against objects made meanwhile.
        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (!go.m_Destroyed) yield return go;
            }
        }

        // GameObjects or components of the type whose GameObject is active in the scene.
        internal static IEnumerable<Object> FindActive(Type type)
        {
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                if (type == typeof(GameObject)) continue;
                Component[] components = go.m_Components.ToArray();
                foreach (Component c in components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void CollectComponents(GameObject go, Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            if (!includeInactive && !go.ActiveInChain) return;
            foreach (Component c in go.m_Components)
            {
                if (!type.IsInstanceOfType(c)) continue;
                found.Add(c);
                if (firstOnly) return;
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectComponents(child.m_GameObject, type, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0) return;
            }
        }

        // The GameObject and its descendants, depth first; with activeOnly, descendants that are not
        // active themselves are left out with their subtrees.
        internal static void CollectSubtree(GameObject go, List<GameObject> list, bool activeOnly)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (activeOnly && !child.m_GameObject.m_ActiveSelf) continue;
                CollectSubtree(child.m_GameObject, list, activeOnly);
            }
        }

        // Removes that very item (Unity's equality makes all destroyed objects equal).
        internal static void RemoveReference<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static void Sweep()
        {
            s_GameObjects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        // ---- components ----

        // Constructs a component (through a non-public constructor too) and attaches it; no messages.
        internal static Component CreateComponent(GameObject go, Type type)
        {
            GameObject previous = GameObject.s_ConstructingFor;
            GameObject.s_ConstructingFor = go;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                ScriptError(e.InnerException ?? e);
                return null;
            }
            catch (MissingMethodException)
            {
                Debug.LogError("AddComponent: " + type.FullName + " has no constructor without parameters");
                return null;
            }
            finally
            {
                GameObject.s_ConstructingFor = previous;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (!(mb is null)) s_Behaviours.Add(mb);
            return c;
        }

        // AddComponent: the components the type requires first, then the component; beforeAwake
        // (for blanks and clones) sets its fields before Awake and OnEnable run.
        internal static Component AddComponent(GameObject go, Type type, Action<Component> beforeAwake)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.FullName));
                return null;
            }
            if (go.m_Destroyed) return null;
            if (type == typeof(Transform)) return go.m_Transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                bool has = false;
                foreach (Component existing in go.m_Components)
                    if (rc.m_Type.IsInstanceOfType(existing)) has = true;
                if (!has) AddComponent(go, rc.m_Type, null);
            }
            Component c = CreateComponent(go, type);
            if (c is null) return null;
            if (beforeAwake != null) beforeAwake(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (!(mb is null)) AwakeAndEnable(mb);
            return c;
        }

        // ---- activation ----

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_Dying || !mb.m_GameObject.activeInHierarchy) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(HooksOf(mb).Awake);
            }
            Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_Live || mb.m_Destroyed || mb.m_Dying || !mb.m_Awoken || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) return;
            mb.m_Live = true;
            if (!mb.m_Started) s_StartQueue.Add(mb);
            Call(HooksOf(mb).OnEnable);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_Live) return;
            mb.m_Live = false;
            Call(HooksOf(mb).OnDisable);
        }

        // The GameObject's activeInHierarchy changed: its active subtree wakes or sleeps.
        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(root, subtree, true);
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb is null) continue;
                    if (nowActive)
                    {
                        AwakeAndEnable(mb);
                    }
                    else
                    {
                        Disable(mb);
                        Coroutines.StopAll(mb);
                    }
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!Object.Alive(obj) || obj.m_Dying) return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            if (delay > 0f) s_TimedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        // End of frame: the timed destroys that are due join the pending ones, and all are done.
        internal static void FlushDestroys()
        {
            for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
            {
                if (Time.time < s_TimedDestroy[i].Value) continue;
                Object obj = s_TimedDestroy[i].Key;
                s_TimedDestroy.RemoveAt(i);
                if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
            }
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj) || obj.m_Dying) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (!(go is null)) DestroyGameObject(go);
            else if (!(c is null)) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(root, subtree, false);
            foreach (GameObject go in subtree)
            {
                go.m_Dying = true;
                foreach (Component c in go.m_Components) c.m_Dying = true;
            }
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in subtree)
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            foreach (MonoBehaviour mb in scripts) Disable(mb);
            foreach (MonoBehaviour mb in scripts) Coroutines.StopAll(mb);
            foreach (MonoBehaviour mb in scripts)
                if (mb.m_Awoken) Call(HooksOf(mb).OnDestroy);

            Transform parent = root.m_Transform.m_Parent;
            if (!(parent is null)) RemoveReference(parent.m_Children, root.m_Transform);
            subtree.Clear();
            CollectSubtree(root, subtree, false);
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!(mb is null)) Coroutines.StopAll(mb);
                }
                go.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the GameObject instead.");
                return;
            }
            // No [RequireComponent] check here; Unity refuses, with an error, to destroy a
            // component that another component on the same GameObject requires.
            c.m_Dying = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!(mb is null))
            {
                Disable(mb);
                Coroutines.StopAll(mb);
                if (mb.m_Awoken) Call(HooksOf(mb).OnDestroy);
                Coroutines.StopAll(mb);
            }
            RemoveReference(c.m_GameObject.m_Components, c);
            c.m_Destroyed = true;
        }

        // ---- the frame's calls (PlayerLoop) ----

        internal static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_Live) continue;
                    mb.m_Started = true;
                    Call(HooksOf(mb).Start);
                }
            }
        }

        internal static void RunUpdates(bool late)
        {
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Live) continue;
                Hooks hooks = HooksOf(mb);
                Call(late ? hooks.LateUpdate : hooks.Update);
            }
        }

        // Sends OnApplicationQuit to every live script.
        internal static void SendQuit()
        {
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
                Messages.Deliver(mb, "OnApplicationQuit", null);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(LiveGameObjects()))
                if (go.m_Transform.m_Parent is null) DestroyNow(go);
            s_PendingDestroy.Clear();
            s_TimedDestroy.Clear();
            s_StartQueue.Clear();
            Sweep();
        }

        // ---- calling scripts ----

        static void Call(Action action)
        {
            if (action == null) return;
            try
            {
                action();
            }
            catch (Exception e)
            {
                ScriptError(e);
            }
        }

        internal static void ScriptError(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
            PlayerLoop.OnScriptException(e);
        }

        internal sealed class Hooks
        {
            internal Action Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        static readonly string[] s_HookNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> s_HookMethods = new Dictionary<Type, MethodInfo[]>();

        static Hooks HooksOf(MonoBehaviour mb)
        {
            if (mb.m_Hooks != null) return mb.m_Hooks;
            MethodInfo[] methods;
            Type type = mb.GetType();
            if (!s_HookMethods.TryGetValue(type, out methods))
            {
                methods = new MethodInfo[s_HookNames.Length];
                for (int i = 0; i < s_HookNames.Length; i++) methods[i] = FindMessage(type, s_HookNames[i]);
                s_HookMethods[type] = methods;
            }
            Hooks hooks = new Hooks();
            hooks.Awake = Bind(mb, methods[0], false);
            hooks.OnEnable = Bind(mb, methods[1], false);
            hooks.Start = Bind(mb, methods[2], true);
            hooks.Update = Bind(mb, methods[3], false);
            hooks.LateUpdate = Bind(mb, methods[4], false);
            hooks.OnDisable = Bind(mb, methods[5], false);
            hooks.OnDestroy = Bind(mb, methods[6], false);
            mb.m_Hooks = hooks;
            return hooks;
        }

        // The script's own method without parameters of that name, looked for from the most derived class
        // up to (not into) the engine's MonoBehaviour.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }

        static Action Bind(MonoBehaviour mb, MethodInfo method, bool runsAsCoroutine)
        {
            if (method == null) return null;
            if (method.ReturnType == typeof(void)) return (Action)method.CreateDelegate(typeof(Action), mb);
            return () =>
            {
                object result = method.Invoke(mb, null);
                IEnumerator routine = result as IEnumerator;
                if (runsAsCoroutine && routine != null) mb.StartCoroutine(routine);
            };
        }
    }
}
