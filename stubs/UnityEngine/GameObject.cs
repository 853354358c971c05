// Plain stand-in for the Unity engine (UnityEngine): GameObject (components, activation, Find by name and tag). No part of the game.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();   // live objects, creation order

        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool keepOnLoad;       // DontDestroyOnLoad
        Transform transformCache;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transformCache = (Transform)AddComponentRaw(typeof(Transform));
            Engine.Activate(transformCache);
        }

        public GameObject gameObject => this;
        public Transform transform => transformCache;

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformCache; t != null; t = t.parentTransform)
                    if (!t.gameObject.activeFlag) return false;
                return !destroyed;
            }
        }

        // Switching on wakes what was put off (Awake, then OnEnable, component by component).
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            Engine.ChangeActive(this, () => activeFlag = value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.requiredType != null && GetComponent(req.requiredType) == null) AddComponent(req.requiredType);
            Component c = AddComponentRaw(componentType);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        // Creates and attaches a component; no messages.
        internal Component AddComponentRaw(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: " + componentType.Name + " is not a component type");
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectRef = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        // Depth first, self included; only active objects count (the engine's default).
        public T GetComponentInChildren<T>() where T : Component
        {
            var list = new List<T>();
            Collect(transformCache, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            var list = new List<T>();
            Collect(transformCache, list, false);
            return list.ToArray();
        }

        static bool Collect<T>(Transform t, List<T> list, bool firstOnly) where T : Component
        {
            GameObject go = t.gameObject;
            if (!go.activeInHierarchy) return false;
            foreach (Component c in go.components) {
                if (!c.destroyed && c is T found) {
                    list.Add(found);
                    if (firstOnly) return true;
                }
            }
            foreach (Transform child in t.children)
                if (!child.destroyed && Collect(child, list, firstOnly) && firstOnly) return true;
            return false;
        }

        // First active object with this name.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in all)
                if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in all)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in all)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }

        // The old API's shortcuts the scripts use on a GameObject.
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Collider collider => GetComponent<Collider>();

        // Calls the method of that name on every script of this (active) object.
        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName);

        // For the stand-in's physics: sends a one-argument message (OnTriggerEnter and the like)
        // to every script on this object; a script without the method is skipped.
        internal void SendToScripts(string methodName, object arg) => Engine.SendToScripts(this, methodName, arg);
    }
}
