// Plain stand-in for the Unity engine (UnityEngine): Input, answering from a table the host fills. No part of the game.
using System.Collections.Generic;

namespace UnityEngine
{
    // Axes, buttons and keys share one table: a key reads its KeyCode name ("W"), a button is
    // held while its value is not 0. Down/Up compare with the table as it was at the end of
    // the previous frame.
    public static class Input
    {
        static readonly Dictionary<string, float> now = new Dictionary<string, float>();
        static readonly Dictionary<string, float> before = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }   // the setter is for the host

        // Host: an axis value, or a button / key held (1) or released (0).
        public static void Set(string name, float value) => now[name] = value;

        // Host: every axis, button and key back to 0.
        public static void ReleaseAll() => now.Clear();

        static float Now(string name) => now.TryGetValue(name, out float v) ? v : 0f;
        static float Before(string name) => before.TryGetValue(name, out float v) ? v : 0f;

        public static float GetAxis(string axisName) => Now(axisName);
        public static float GetAxisRaw(string axisName) => Now(axisName);

        public static bool GetButton(string buttonName) => Now(buttonName) != 0f;
        public static bool GetButtonDown(string buttonName) => Now(buttonName) != 0f && Before(buttonName) == 0f;
        public static bool GetButtonUp(string buttonName) => Now(buttonName) == 0f && Before(buttonName) != 0f;

        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());

        // Frame loop, at the end of each frame.
        internal static void EndFrame()
        {
            before.Clear();
            foreach (KeyValuePair<string, float> p in now) before[p.Key] = p.Value;
        }

        internal static void Reset()
        {
            now.Clear();
            before.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
