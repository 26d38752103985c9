// Part of the Unity engine stand-in (stubs/UnityEngine): blank placeholders, the stand-in for scene and
// prefab data that is not here. A blank is a GameObject made by Application.LoadLevel, by Resources.Load
// of a path with no file, for an empty field of a blank, or by Instantiate of a blank (GameObject.isBlank).
// Its components' empty serialized fields (public or [SerializeField], not static) are filled as Unity's
// loader would leave them:
// - a GameObject field gets a new blank GameObject named after the field, a child of the owner;
// - a Component field gets the nearest component of that type being filled above it in the same chain
//   (so cycles end), else a new blank GameObject named after the field, a child of the owner, carrying
//   a blank component of the field's type (abstract types and interfaces stay empty);
// - an AudioClip field gets a blank clip named after the field (a sound that is not here: silent, length 0);
// - arrays and List<> become empty, strings "", and [Serializable] classes (alone or as an array's entries)
//   are created and filled alike;
// - the empty entries of a GameObject or Component array that the code sizes get blanks as such a field
//   would, named after the field and the index.
// GetComponent on a blank GameObject adds a blank component of the asked type when it has none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Blanks
    {
        // Unity's own limit on nesting of serialized classes.
        const int MaxClassDepth = 7;
        // A guard against endless chains of ever new component types.
        const int MaxChain = 12;

        // A new blank GameObject, inactive until its caller has filled it.
        internal static GameObject NewObject(string name, Transform parent, bool asset)
        {
            GameObject go = new GameObject(name, false, asset && parent is null);
            go.isBlank = true;
            if (!(parent is null)) go.m_Transform.SetParent(parent, false);
            return go;
        }

        // GetComponent on a blank: a blank component of the type, or null for types that cannot be made.
        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            if (!CanMake(type)) return null;
            List<Component> chain = new List<Component>();
            return Lifecycle.AddComponent(go, type, c => Fill(c, chain));
        }

        internal static bool CanMake(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters;
        }

        // Fills the component's empty serialized fields; chain holds the components being filled above it.
        internal static void Fill(Component c, List<Component> chain)
        {
            chain.Add(c);
            try
            {
                FillFields(c, c.GetType(), c, chain, 0);
            }
            finally
            {
                chain.RemoveAt(chain.Count - 1);
            }
        }

        static void FillFields(object target, Type type, Component owner, List<Component> chain, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object value = f.GetValue(target);
                if (value == null)
                {
                    object made = MakeValue(f.FieldType, f.Name, owner, chain, depth);
                    if (made != null) f.SetValue(target, made);
                }
                else if (depth < MaxClassDepth && IsSerializableClass(value.GetType()))
                {
                    FillFields(value, value.GetType(), owner, chain, depth + 1);
                }
                else if (value is Array array && array.Rank == 1)
                {
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null && IsObjectReference(array.GetType().GetElementType()))
                            array.SetValue(MakeValue(array.GetType().GetElementType(), f.Name + i, owner, chain, depth), i);
                        else if (depth < MaxClassDepth && array.GetValue(i) != null && IsSerializableClass(array.GetValue(i).GetType()))
                            FillFields(array.GetValue(i), array.GetValue(i).GetType(), owner, chain, depth + 1);
                }
            }
        }

        static bool IsObjectReference(Type type)
        {
            return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
        }

        static object MakeValue(Type type, string name, Component owner, List<Component> chain, int depth)
        {
            if (type == typeof(string)) return "";
            if (type == typeof(GameObject))
            {
                GameObject go = NewObject(name, owner.transform, false);
                go.SetActive(true);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                for (int i = chain.Count - 1; i >= 0; i--)
                    if (type.IsInstanceOfType(chain[i])) return chain[i];
                if (!CanMake(type) || chain.Count >= MaxChain) return null;
                GameObject go = NewObject(name, owner.transform, false);
                Component made = type == typeof(Transform) ? go.m_Transform : Lifecycle.AddComponent(go, type, c => Fill(c, chain));
                go.SetActive(true);
                return made;
            }
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth < MaxClassDepth && IsSerializableClass(type))
            {
                object instance = NewInstance(type);
                FillFields(instance, type, owner, chain, depth + 1);
                return instance;
            }
            return null;
        }

        // ---- what Unity serializes ----

        // The serialized fields of the type and its bases, leaving out the engine's own classes.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) continue;
                foreach (FieldInfo f in t.GetFields(flags))
                    if (IsSerialized(f)) yield return f;
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        // A plain class marked [Serializable] that Unity would store by value (not the library's own).
        internal static bool IsSerializableClass(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type.IsArray || type.IsGenericType || type == typeof(string)) return false;
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
