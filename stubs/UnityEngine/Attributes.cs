// Plain stand-in for the Unity engine (UnityEngine): the attribute the scripts use (RequireComponent). No part of the game.
using System;

namespace UnityEngine
{
    // AddComponent adds the required components first when the object lacks them.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type requiredType;

        public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
    }
}
