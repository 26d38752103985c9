// Part of the Unity engine stand-in (stubs/UnityEngine): finds a class by name (full or short) across
// the loaded assemblies, for Scenes.json and GetComponent(string).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> s_Found = new Dictionary<string, Type>();
        static bool s_TriedGameAssembly;

        // A component class of that name, or null.
        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            if (s_Found.TryGetValue(name, out found)) return found;
            found = Search(name);
            if (found == null && !s_TriedGameAssembly)
            {
                // The game's scripts may not be loaded yet when nothing has touched them.
                s_TriedGameAssembly = true;
                try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
                found = Search(name);
            }
            if (found != null) s_Found[name] = found;
            return found;
        }

        static Type Search(string name)
        {
            Type byShortName = null;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type t = asm.GetType(name, false);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
                if (byShortName != null) continue;
                string asmName = asm.GetName().Name;
                if (asmName.StartsWith("System", StringComparison.Ordinal) || asmName.StartsWith("Microsoft", StringComparison.Ordinal)) continue;
                foreach (Type each in Types(asm))
                {
                    if (each.Name == name && typeof(Component).IsAssignableFrom(each))
                    {
                        byShortName = each;
                        break;
                    }
                }
            }
            return byShortName;
        }

        static Type[] Types(Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                List<Type> loaded = new List<Type>();
                foreach (Type t in e.Types) if (t != null) loaded.Add(t);
                return loaded.ToArray();
            }
        }
    }
}
