// Part of the Unity engine stand-in (stubs/UnityEngine): SendMessage. A message calls, on every script
// of an active GameObject (enabled or not), the script's own method of that name, of any visibility:
// one taking the value when the value fits its parameter, else one without parameters. A method
// returning IEnumerator runs as a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        internal static void Send(GameObject go, string methodName, object value, SendMessageOptions options)
        {
            bool received = Object.Alive(go) && go.activeInHierarchy && DeliverToObject(go, methodName, value);
            Report(go, methodName, received, options);
        }

        static void Report(GameObject go, string methodName, bool received, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver && Object.Alive(go) && go.activeInHierarchy)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + go.name + ")");
        }

        static bool DeliverToObject(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb is null || mb.m_Destroyed) continue;
                if (Deliver(mb, methodName, value)) received = true;
            }
            return received;
        }

        // Calls the script's method of that name; false when it has none that fits.
        internal static bool Deliver(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo method = Pick(mb.GetType(), methodName, value);
            if (method == null) return false;
            object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
            try
            {
                IEnumerator routine = method.Invoke(mb, args) as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Lifecycle.ScriptError(e);
            }
            return true;
        }

        static MethodInfo Pick(Type type, string methodName, object value)
        {
            MethodInfo[] candidates = MethodsNamed(type, methodName);
            if (value != null)
            {
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                }
            }
            foreach (MethodInfo m in candidates)
                if (m.GetParameters().Length == 0) return m;
            if (value == null)
            {
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && !ps[0].ParameterType.IsValueType) return m;
                }
            }
            return null;
        }

        // The script's own methods of that name with at most one parameter, most derived first.
        static MethodInfo[] MethodsNamed(Type type, string methodName)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, methodName);
            MethodInfo[] found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
            }
            found = list.ToArray();
            s_Methods[key] = found;
            return found;
        }
    }
}
