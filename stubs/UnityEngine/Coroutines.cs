// Part of the Unity engine stand-in (stubs/UnityEngine): coroutines. StartCoroutine runs the routine
// to its first yield at once; PlayerLoop then resumes it once a frame after Update: `yield return null`
// (or any other value) waits one frame, WaitForSeconds waits game time, WaitForEndOfFrame resumes after
// LateUpdate, a Coroutine or WWW waits until it is done, and a yielded IEnumerator runs
// nested in place. A coroutine ends when its script is destroyed or its GameObject deactivated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;

        // What the coroutine waits for since the frame it yielded in.
        internal int m_YieldFrame;
        internal float m_ResumeTime;
        internal bool m_EndOfFrame;
        internal object m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.m_Destroyed || owner.m_Dying || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static Coroutine StartByName(MonoBehaviour owner, string methodName, object value, bool hasValue)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo method = null;
            for (Type t = owner.GetType(); t != null && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    int count = m.GetParameters().Length;
                    if (count == (hasValue ? 1 : 0) || (hasValue && count == 0)) { method = m; break; }
                }
            }
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object result;
            try
            {
                result = method.Invoke(owner, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (Exception e)
            {
                Lifecycle.ScriptError(e);
                return null;
            }
            IEnumerator routine = result as IEnumerator;
            return routine == null ? null : Start(owner, routine, methodName);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner)) Finish(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && c.m_MethodName == methodName) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Running.Remove(c);
        }

        // Runs the coroutine until it yields or ends.
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    Finish(c);
                    ResumeWaiters(c);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(c);
                    Lifecycle.ScriptError(e);
                    ResumeWaiters(c);
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                Coroutine other = yielded as Coroutine;
                if (other != null && other.m_Done) continue;
                Wait(c, yielded);
                return;
            }
        }

        // A coroutine that ran to its end lets those waiting for it go on at once.
        static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || !ReferenceEquals(c.m_WaitFor, finished)) continue;
                c.m_WaitFor = null;
                Step(c);
            }
        }

        static void Wait(Coroutine c, object yielded)
        {
            c.m_YieldFrame = Time.frameCount;
            c.m_EndOfFrame = yielded is WaitForEndOfFrame;
            c.m_WaitFor = null;
            c.m_ResumeTime = 0f;
            WaitForSeconds seconds = yielded as WaitForSeconds;
            if (seconds != null) c.m_ResumeTime = Time.time + seconds.m_Seconds;
            else if (yielded is Coroutine || yielded is WWW) c.m_WaitFor = yielded;
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.m_YieldFrame) return false;
            if (Time.time < c.m_ResumeTime) return false;
            object w = c.m_WaitFor;
            if (w == null) return true;
            Coroutine other = w as Coroutine;
            if (other != null) return other.m_Done;
            WWW www = w as WWW;
            return www == null || www.isDone;
        }

        // After Update: resumes every coroutine whose wait is over.
        internal static void RunFrame()
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_EndOfFrame || !Ready(c)) continue;
                Step(c);
            }
        }

        // After LateUpdate: resumes the coroutines waiting for the end of the frame.
        internal static void RunEndOfFrame()
        {
            List<Coroutine> waiting = s_Running.FindAll(c => c.m_EndOfFrame);
            foreach (Coroutine c in waiting)
            {
                if (c.m_Done || !c.m_EndOfFrame) continue;
                c.m_EndOfFrame = false;
                Step(c);
            }
        }

        internal static void Reset()
        {
            foreach (Coroutine c in s_Running.ToArray()) Finish(c);
        }
    }
}
