// Plain stand-in for the Unity engine (UnityEngine): Object (fake null, Destroy, Instantiate, DontDestroyOnLoad). No part of the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;        // gone: compares equal to null from now on

        public virtual string name { get => objectName; set => objectName = value; }

        public override string ToString() => name + " (" + GetType().Name + ")";

        // Fake null: a destroyed Object compares equal to null and converts to false.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        // Identity, except that a destroyed Object equals null; hash codes stay those of identity.
        public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        // Removes a GameObject (with its children) or a component at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject || obj is Component) Engine.QueueDestroy(obj);
            else obj.destroyed = true;
        }

        // Keeps the object's root (and all under it) through Application.LoadLevel.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root even when target sits lower in the hierarchy, so a child keeps its
            // whole root alive. Unity keeps only root GameObjects this way and warns when it is
            // given a child.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Clone(original, null, default);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);

        // Deep clone of src's hierarchy: fresh components (field initializers run), then the
        // serialized fields and built-in data copied over, references into the hierarchy remapped.
        // position null: the original's own world pose.
        static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("Instantiate was given nothing to copy.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Unity can instantiate any Object, such as a ScriptableObject or a material. Here
            // anything but a GameObject or a Component throws.
            if (src == null) throw new ArgumentException("Only a GameObject or a Component can be instantiated here.");
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneObjects(src, null, map);
            root.name = src.name + "(Clone)";
            Func<Object, Object> remap = o => !ReferenceEquals(o, null) && map.TryGetValue(o, out Object c) ? c : o;
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component sc) {
                    var cc = (Component)pair.Value;
                    if (sc is MonoBehaviour) CopyFields(sc, cc, sc.GetType(), remap);
                    if (sc is Behaviour sb) ((Behaviour)cc).enabledFlag = sb.enabledFlag;
                    cc.EngineCopyFrom(sc, remap);
                }
            }
            root.transform.position = position ?? src.transform.position;
            root.transform.rotation = position.HasValue ? rotation : src.transform.rotation;
            if (src.activeSelf) root.SetActive(true);
            return map[original];
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.activeFlag = parent != null && src.activeSelf;   // the root is switched on at the end
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            if (parent != null) go.transform.AttachTo(parent);
            foreach (Component c in src.components) {
                if (c.destroyed) continue;
                Component copy = c is Transform ? go.transform : go.AddComponentRaw(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in new List<Transform>(src.transform.children))
                if (!child.destroyed) CloneObjects(child.gameObject, go.transform, map);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        // Fields the engine would serialize: public, not static/readonly/[NonSerialized].
        static FieldInfo[] SerializedFields(Type t)
        {
            if (serializedFields.TryGetValue(t, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType) {
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    // Private fields marked [SerializeField] are skipped, so a clone keeps their
                    // initial values. Unity serializes those fields and copies them.
                    if (!f.IsPublic) continue;
                    list.Add(f);
                }
            }
            found = list.ToArray();
            serializedFields[t] = found;
            return found;
        }

        static void CopyFields(object from, object to, Type t, Func<Object, Object> remap)
        {
            foreach (FieldInfo f in SerializedFields(t)) {
                if (!Serializable(f.FieldType)) continue;
                f.SetValue(to, CloneValue(f.GetValue(from), remap, 0));
            }
        }

        // Types whose values the engine's serializer keeps (others keep the clone's initial value).
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static object CloneValue(object v, Func<Object, Object> remap, int depth)
        {
            // A null value stays null in the clone. For a field of a [Serializable] class, Unity's
            // serializer gives the clone a new default instance instead.
            if (v == null) return null;
            if (v is Object o) return remap(o);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.Namespace == "UnityEngine" && t.IsValueType)) return v;
            if (depth > 7) return null;
            if (v is Array a) {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), remap, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(CloneValue(e, remap, depth + 1));
                return copy;
            }
            object fresh = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType) {
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || !f.IsPublic || !Serializable(f.FieldType)) continue;
                    f.SetValue(fresh, CloneValue(f.GetValue(v), remap, depth + 1));
                }
            }
            return fresh;
        }
    }
}
