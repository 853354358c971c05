// Plain stand-in for the Unity engine (UnityEngine): the small enums KeyCode, Space, AnimationBlendMode, AudioRolloffMode. No part of the game.
namespace UnityEngine
{
    // The keys the scripts read; the values are the engine's.
    public enum KeyCode
    {
        A = 97,
        B = 98,
        D = 100,
        S = 115,
        V = 118,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1,
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
    }
}
