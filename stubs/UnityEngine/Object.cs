// Part of the Unity engine stand-in (stubs/UnityEngine): the base of every engine object, with Unity's
// null rules (a destroyed object compares equal to null and tests false), Destroy, Instantiate,
// DontDestroyOnLoad and the searches of live objects.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_LastInstanceId;

        int m_InstanceId;
        string m_Name = "";
        internal bool m_Destroyed;
        // Being destroyed: its OnDisable/OnDestroy are running.
        internal bool m_Dying;

        public Object()
        {
            m_InstanceId = Interlocked.Increment(ref s_LastInstanceId);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        public int GetInstanceID() { return m_InstanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o is null) return false;
            return Same(this, o);
        }

        public override int GetHashCode() { return m_InstanceId; }

        // A destroyed object counts as null.
        static bool Same(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        internal static bool Alive(Object o) { return !(o is null) && !o.m_Destroyed; }

        public static bool operator ==(Object x, Object y) { return Same(x, y); }
        public static bool operator !=(Object x, Object y) { return !Same(x, y); }
        public static implicit operator bool(Object exists) { return Alive(exists); }

        // A copy for Instantiate of an asset that is not a GameObject or Component (a texture, a text...).
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = Interlocked.Increment(ref s_LastInstanceId);
            copy.m_Destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj) { Lifecycle.ScheduleDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Lifecycle.ScheduleDestroy(obj, t); }
        public static void DestroyObject(Object obj) { Lifecycle.ScheduleDestroy(obj, 0f); }
        public static void DestroyImmediate(Object obj) { Lifecycle.DestroyNow(obj); }

        // Keeps the object's whole hierarchy alive through Application.LoadLevel.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (!(c is null)) go = c.gameObject;
            if (!Alive(go)) return;
            go.transform.root.gameObject.m_KeepOnLoad = true;
            go.m_KeepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiation.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        // The first live object of the type on an active GameObject, or null.
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Lifecycle.FindActive(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // Every live object of the type on an active GameObject; the array's element type is the type.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>(Lifecycle.FindActive(type));
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }
}
