// Plain stand-in for the Unity engine (UnityEngine): Application (levels handed to builders the host registers), AsyncOperation. No part of the game.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly List<(int index, bool additive)> pending = new List<(int, bool)>();

        public static int loadedLevel { get; private set; }

        // Host: the scene at this build index; `build` creates its objects (scenes are not written).
        public static void RegisterScene(int index, string name, Action build)
        {
            names[index] = name;
            builders[index] = build;
        }

        // Called from a script, the load happens at the end of the frame; from the host, at once.
        public static void LoadLevel(int index) => Request(index, false);

        public static void LoadLevel(string name)
        {
            foreach (KeyValuePair<int, string> p in names) {
                if (p.Value == name) {
                    Request(p.Key, false);
                    return;
                }
            }
            Debug.LogError("No scene named " + name + " was registered with the host.");
        }

        public static void LoadLevelAdditive(int index) => Request(index, true);

        static void Request(int index, bool additive)
        {
            if (!builders.ContainsKey(index)) {
                Debug.LogError("No scene number " + index + " was registered with the host.");
                return;
            }
            pending.Add((index, additive));
            if (!Engine.inFrame) LoadPending();
        }

        // Frame loop: LoadLevel destroys what DontDestroyOnLoad doesn't keep, then builds the scene.
        internal static void LoadPending()
        {
            while (pending.Count > 0) {
                (int index, bool additive) = pending[0];
                pending.RemoveAt(0);
                if (!additive) Engine.DestroyScene();
                loadedLevel = index;
                try {
                    builders[index]();
                } catch (Exception e) {
                    Engine.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            names.Clear();
            builders.Clear();
            pending.Clear();
            loadedLevel = 0;
        }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
    }
}
