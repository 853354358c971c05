// Plain stand-in for the Unity engine (UnityEngine): Transform (hierarchy, local and world pose). No part of the game.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        protected Transform() { }

        /// <summary>
        /// Unlike Unity's Transform, this stub has no public localRotation or localEulerAngles. The
        /// local rotation is held only in the internal localRot field.
        /// </summary>
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // Scale in the world, ignoring the shear a rotated, non-uniformly scaled parent would add.
        Vector3 WorldScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.WorldScale, localScl);

        // Setting the parent keeps the world position, rotation and (nearly) scale, as the engine does.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (value == parentTransform) return;
                Vector3 pos = position, scale = WorldScale;
                Quaternion rot = rotation;
                Engine.ChangeActive(gameObject, () => AttachTo(value));
                rotation = rot;
                position = pos;
                Vector3 ps = parentTransform == null ? Vector3.one : parentTransform.WorldScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // Re-links without touching the local pose.
        internal void AttachTo(Transform newParent)
        {
            if (ReferenceEquals(newParent, null) || newParent.destroyed) newParent = null;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>
        /// Internal in this stub, whereas Unity's Transform.root is public.
        /// </summary>
        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTransform == null ? v : parentTransform.TransformPoint(v);
        }

        /// <summary>
        /// Internal in this stub, whereas Unity's Transform.InverseTransformPoint is public.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var t = (Transform)source;
            localPos = t.localPos;
            localRot = t.localRot;
            localScl = t.localScl;
        }
    }
}
