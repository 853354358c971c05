// Plain stand-in for the Unity engine (UnityEngine): Engine, the host-facing frame loop (Reset, Step, Run, log) and the message dispatch. No part of the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // Every line Debug.Log* wrote, and the exceptions scripts threw ("<Type>: <message>").
        public static List<string> log = new List<string>();

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static bool inFrame;

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly HashSet<Object> queued = new HashSet<Object>();
        static double fixedAccumulator;
        const double FrameTime = 0.02;

        // Destroys every object at once (no script messages) and clears scenes, log, input, time.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) {
                foreach (Component c in go.components) {
                    if (c.destroyed) continue;
                    try { c.EngineDestroy(); } catch (Exception e) { LogException(e); }
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            GameObject.all.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            queued.Clear();
            fixedAccumulator = 0;
            inFrame = false;
            Application.Reset();
            Input.Reset();
            Time.Reset();
            Screen.lockCursor = false;
            log.Clear();
        }

        // One frame of 0.02 s real time.
        public static void Step()
        {
            inFrame = true;
            try {
                Time.frameCount++;
                // Unity's Time.deltaTime follows the real length of each frame; here every Step
                // counts a fixed 0.02 s times timeScale, whatever wall-clock time it took.
                double scaled = FrameTime * (double)Time.timeScale;    // time kept in double: no drift
                float dt = (float)scaled;
                Time.deltaTime = dt;
                Time.timeD += scaled;

                RunStarts();

                fixedAccumulator += scaled;
                double fixedStep = Math.Round(Time.fixedDeltaTime, 6);
                // Unity limits how much time one frame can hand to FixedUpdate
                // (Time.maximumDeltaTime); this stub has no limit, so every step owed runs. With
                // timeScale 5, a frame adds 0.1 s, and a fixedDeltaTime of 0.02 gives five
                // FixedUpdate and physics steps in that frame.
                while (fixedAccumulator >= fixedStep - 1e-9) {
                    fixedAccumulator -= fixedStep;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                    try { Physics.Step(Time.fixedDeltaTime); } catch (Exception e) { LogException(e); }
                }
                Time.deltaTime = dt;

                Broadcast("Update");
                RunCoroutines();

                foreach (GameObject go in GameObject.all.ToArray()) {
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    for (int i = 0; i < go.components.Count; i++) {
                        Component c = go.components[i];
                        if (c.destroyed) continue;
                        try { c.EngineFrame(dt, (float)FrameTime); } catch (Exception e) { LogException(e); }
                    }
                }

                Broadcast("LateUpdate");
                ProcessDestroys();
                Application.LoadPending();
                ProcessDestroys();
            } finally {
                inFrame = false;
                Input.EndFrame();
            }
        }

        // Step() until that much unscaled time has passed.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-6);
            for (int i = 0; i < frames; i++) Step();
        }

        // Start for every awake, enabled behaviour on an active object that has not started yet
        // (and for those that these Starts create).
        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++) {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray()) {
                    if (mb.started || !mb.enableSent || mb.destroyed) continue;
                    mb.started = true;
                    any = true;
                    Send(mb, "Start");
                }
                if (!any) break;
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.enableSent && !mb.destroyed) Send(mb, message);
        }

        // ---- messages -------------------------------------------------------------------

        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        // The script's method of that name (any visibility, most derived class first) taking no
        // parameter or one; with a value to pass, the one-parameter form is preferred.
        static MethodInfo FindMethod(Type type, string name, bool withValue)
        {
            if (methods.TryGetValue((type, name, withValue), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                MethodInfo none = null, one = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0) none ??= m;
                    else if (n == 1) one ??= m;
                }
                found = withValue ? one ?? none : none ?? one;
                if (found != null) break;
            }
            methods[(type, name, withValue)] = found;
            return found;
        }

        // Calls the method, logging what it throws; a returned IEnumerator runs as a coroutine.
        static void Call(MonoBehaviour mb, MethodInfo m, object value)
        {
            object[] args = null;
            if (m.GetParameters().Length == 1) {
                Type pt = m.GetParameters()[0].ParameterType;
                args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try {
                object result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            } catch (Exception e) {
                LogException(e);
            }
        }

        static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, false);
            if (m != null) Call(mb, m, null);
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            log.Add(e.GetType().Name + ": " + e.Message);
        }

        // SendMessage: every script on an active object having the method gets it.
        internal static void SendMessage(GameObject go, string name)
        {
            bool received = false;
            if (go.activeInHierarchy) {
                foreach (Component c in go.components.ToArray()) {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    MethodInfo m = FindMethod(mb.GetType(), name, false);
                    if (m == null) continue;
                    received = true;
                    Call(mb, m, null);
                }
            }
            if (!received)
                Debug.LogError("No script on " + go.name + " has a method " + name + " for SendMessage.");
        }

        internal static void SendToScripts(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToArray()) {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.awoken) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, true);
                if (m != null) Call(mb, m, arg);
            }
        }

        // ---- activation -----------------------------------------------------------------

        // Awake the first time, then OnEnable if enabled and the object is active.
        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) {
                c.awoken = true;
                try { c.EngineAwake(); } catch (Exception e) { LogException(e); }
                if (c is MonoBehaviour mb) Send(mb, "Awake");
            }
            if (!c.enableSent && !c.destroyed && (!(c is Behaviour b) || b.enabledFlag) && c.gameObject.activeInHierarchy) {
                c.enableSent = true;
                try { c.EngineEnable(); } catch (Exception e) { LogException(e); }
                if (c is MonoBehaviour mb) Send(mb, "OnEnable");
            }
        }

        static void Deactivate(Component c, bool stopCoroutines)
        {
            if (c.enableSent) {
                c.enableSent = false;
                if (c is MonoBehaviour mb) Send(mb, "OnDisable");
            }
            if (stopCoroutines && c is MonoBehaviour owner) StopCoroutines(owner);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || !b.awoken) return;
            if (b.enabledFlag) Activate(b);
            else Deactivate(b, false);
        }

        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children) Subtree(child.gameObject, list);
        }

        // Applies a change of activeSelf or parent, then sends OnDisable to what went inactive
        // (stopping its coroutines) and Awake/OnEnable to what came active.
        internal static void ChangeActive(GameObject go, Action change)
        {
            var list = new List<GameObject>();
            Subtree(go, list);
            var was = new bool[list.Count];
            for (int i = 0; i < list.Count; i++) was[i] = list[i].activeInHierarchy;
            change();
            for (int i = 0; i < list.Count; i++)
                if (was[i] && !list[i].activeInHierarchy)
                    foreach (Component c in list[i].components.ToArray()) Deactivate(c, true);
            for (int i = 0; i < list.Count; i++) {
                GameObject g = list[i];
                if (was[i] || !g.activeInHierarchy) continue;
                for (int k = 0; k < g.components.Count && g.activeInHierarchy; k++) Activate(g.components[k]);
            }
        }

        // ---- destruction ----------------------------------------------------------------

        internal static void QueueDestroy(Object o)
        {
            if (queued.Add(o)) destroyQueue.Add(o);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0) {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                queued.Clear();
                foreach (Object o in batch) {
                    if (o.destroyed) continue;
                    if (o is GameObject go) DestroyGameObject(go);
                    else DestroyComponent((Component)o);
                }
            }
        }

        // OnDisable on all of the hierarchy, then OnDestroy on what was awake; then it is gone.
        static void DestroyGameObject(GameObject go)
        {
            var list = new List<GameObject>();
            Subtree(go, list);
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray()) Deactivate(c, true);
            foreach (GameObject g in list) {
                foreach (Component c in g.components.ToArray()) {
                    if (c.destroyed) continue;
                    if (c.awoken && c is MonoBehaviour mb) Send(mb, "OnDestroy");
                    try { c.EngineDestroy(); } catch (Exception e) { LogException(e); }
                }
            }
            go.transform.AttachTo(null);
            foreach (GameObject g in list) {
                foreach (Component c in g.components) Forget(c);
                g.destroyed = true;
                GameObject.all.Remove(g);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.gameObject.destroyed) return;
            Deactivate(c, true);
            if (c.awoken && c is MonoBehaviour mb) Send(mb, "OnDestroy");
            try { c.EngineDestroy(); } catch (Exception e) { LogException(e); }
            Forget(c);
            c.gameObject.components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            c.enableSent = false;
            if (c is MonoBehaviour mb) {
                behaviours.Remove(mb);
                StopCoroutines(mb);
            }
        }

        // Application.LoadLevel: every root object not kept by DontDestroyOnLoad goes now.
        internal static void DestroyScene()
        {
            ProcessDestroys();
            foreach (GameObject go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad) DestroyGameObject(go);
            ProcessDestroys();
        }

        // ---- coroutines -----------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.gameObject.activeInHierarchy) {
                Debug.LogError("StartCoroutine on " + mb.name + " did nothing: the object is switched off.");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)mb) co.done = true;
        }

        // Runs the body to its next yield; WaitForSeconds waits in scaled time, anything else a frame.
        static void Advance(Coroutine co)
        {
            bool more;
            try {
                more = co.routine.MoveNext();
            } catch (Exception e) {
                LogException(e);
                more = false;
            }
            if (!more) {
                co.done = true;
                return;
            }
            co.resumeFrame = Time.frameCount + 1;
            // (less a millionth of the wait, so a float's rounding of the seconds costs no frame)
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.timeD + w.seconds * (1 - 1e-6) : double.NegativeInfinity;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
                    co.done = true;
                    continue;
                }
                if (Time.frameCount < co.resumeFrame || Time.timeD < co.resumeAt) continue;
                Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }
    }
}
