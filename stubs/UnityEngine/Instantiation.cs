// Part of the Unity engine stand-in (stubs/UnityEngine): Object.Instantiate. A GameObject (or the
// GameObject of a Component) is cloned with its components and children. As in Unity, a script's
// serialized fields (public or [SerializeField]) are copied, references to objects inside the cloned
// hierarchy point to their clones, arrays, lists and [Serializable] classes are copied by value, and
// other fields keep what the script's constructor gave them. The clone is a root named "<name>(Clone)";
// its scripts get Awake and OnEnable at once if it is active. A clone of a blank is a blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Instantiation
    {
        static readonly object s_Skip = new object();

        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go is null && component is null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? component.m_GameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                Component from = pair.Key as Component;
                if (!(from is null) && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            FillBlanks(clone);

            clone.name = source.name + "(Clone)";
            if (placed)
            {
                clone.m_Transform.position = position;
                clone.m_Transform.rotation = rotation;
            }
            if (source.m_ActiveSelf) clone.SetActive(true);
            return go is null ? map[component] : clone;
        }

        static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, !(parent is null) && source.m_ActiveSelf, false);
            copy.isBlank = source.isBlank;
            copy.layer = source.layer;
            copy.tag = source.tag;
            Transform from = source.m_Transform, to = copy.m_Transform;
            if (!(parent is null)) to.SetParent(parent.m_Transform, false);
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform) continue;
                Component made = Lifecycle.CreateComponent(copy, c.GetType());
                if (made is null) continue;
                map[c] = made;
                Behaviour b = c as Behaviour;
                if (!(b is null)) ((Behaviour)made).m_Enabled = b.m_Enabled;
            }
            foreach (Transform child in from.m_Children.ToArray()) CloneTree(child.m_GameObject, copy, map);
            return copy;
        }

        static void FillBlanks(GameObject go)
        {
            if (go.isBlank)
            {
                foreach (Component c in go.m_Components.ToArray())
                    if (!(c is Transform)) Blanks.Fill(c, new List<Component>());
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) FillBlanks(child.m_GameObject);
        }

        // Scripts: their serialized fields. The engine's own components: all their plain state.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsInitOnly) continue;
                    object value = f.GetValue(from);
                    object copy;
                    if (engine)
                    {
                        Type ft = f.FieldType;
                        if (!(ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft))) continue;
                        copy = CopyValue(value, map, 0);
                    }
                    else
                    {
                        if (!Blanks.IsSerialized(f) || !IsSerializableType(f.FieldType)) continue;
                        copy = CopyValue(value, map, 0);
                    }
                    if (!ReferenceEquals(copy, s_Skip)) f.SetValue(to, copy);
                }
            }
        }

        // Types whose values Unity stores: plain values, strings, engine objects, arrays and lists of
        // those, and [Serializable] classes.
        static bool IsSerializableType(Type type)
        {
            // Any value type counts here; Unity stores a custom struct only when it is
            // [Serializable], and never arrays or lists nested in one another.
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(type.GetGenericArguments()[0]);
            return Blanks.IsSerializableClass(type);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // Null stays null in the clone here; Unity's serializer gives a null array, list or
            // [Serializable] class field an empty one.
            if (value == null) return null;
            Object o = value as Object;
            if (!(o is null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsValueType || type == typeof(string)) return value;
            if (depth > 8) return null;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), map, depth + 1);
                    copy.SetValue(ReferenceEquals(element, s_Skip) ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element = CopyValue(item, map, depth + 1);
                    copy.Add(ReferenceEquals(element, s_Skip) ? null : element);
                }
                return copy;
            }
            if (Blanks.IsSerializableClass(type))
            {
                // Built as the value's runtime type; Unity's serializer stores such a field as its
                // declared type, so a subclass's own data is lost.
                object copy = Blanks.NewInstance(type);
                foreach (FieldInfo f in Blanks.SerializedFields(type))
                {
                    if (!IsSerializableType(f.FieldType)) continue;
                    object element = CopyValue(f.GetValue(value), map, depth + 1);
                    if (!ReferenceEquals(element, s_Skip)) f.SetValue(copy, element);
                }
                return copy;
            }
            return s_Skip;
        }
    }
}
