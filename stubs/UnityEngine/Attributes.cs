// Plain stand-in for the Unity engine (UnityEngine): the attributes the scripts use (RequireComponent, SerializeField). No part of the game.
using System;

namespace UnityEngine
{
    // AddComponent adds the required components first when the object lacks them.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // A private field the engine serializes (Instantiate copies it).
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
