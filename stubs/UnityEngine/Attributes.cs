// Part of the Unity engine stand-in (stubs/UnityEngine): the attributes scripts put on their classes
// and fields. SerializeField marks a non-public field as stored (Instantiate copies it, blanks fill it);
// RequireComponent makes AddComponent add the named components first; the rest only mark.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
}
