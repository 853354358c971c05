// Plain stand-in for the Unity engine (UnityEngine): Component (old API shortcuts, GetComponent*, SendMessage, the stand-in's internal hooks). No part of the game.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;
        internal bool awoken;           // Awake / EngineAwake done
        internal bool enableSent;       // OnEnable / EngineEnable sent, OnDisable not yet

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef.transform;

        public override string name { get => gameObjectRef.name; set => gameObjectRef.name = value; }
        public string tag { get => gameObjectRef.tag; set => gameObjectRef.tag = value; }

        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Light light => GetComponent<Light>();
        public Camera camera => GetComponent<Camera>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();

        public T GetComponent<T>() where T : Component => gameObjectRef.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
        public T[] GetComponents<T>() where T : Component => gameObjectRef.GetComponents<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObjectRef.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => gameObjectRef.GetComponentsInChildren<T>();

        public void SendMessage(string methodName) => gameObjectRef.SendMessage(methodName);

        // The contract between the stand-in's files (built-in components override these).
        internal virtual void EngineAwake() { }      // first time the component is on an active object
        internal virtual void EngineEnable() { }     // each time it becomes enabled and active
        internal virtual void EngineFrame(float dt, float unscaledDt) { }   // once a frame, active objects
        internal virtual void EngineDestroy() { }    // when it goes
        internal virtual void EngineCopyFrom(Component source, Func<Object, Object> remap) { }   // Instantiate
    }
}
