// Plain stand-in for the Unity engine (UnityEngine): Physics (no solver: bodies move, overlapping bounds send trigger/collision messages, casts hit bounds), Collider, BoxCollider, CapsuleCollider, Rigidbody, Collision, ContactPoint, RaycastHit. No part of the game.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The Rigidbody on this GameObject or the nearest one up the hierarchy.
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World space: the axis-aligned box around the transformed local box.
        public Bounds bounds {
            get {
                Bounds local = LocalBounds();
                Vector3 lo = local.min, hi = local.max;
                var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
                return b;
            }
        }

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);

        // Takes part in physics: not destroyed, enabled, on an active GameObject.
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        internal override void EngineAwake()
        {
            if (!all.Contains(this)) all.Add(this);
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var c = (Collider)source;
            enabled = c.enabled;
            isTrigger = c.isTrigger;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds() => new Bounds(center, size);

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            base.EngineCopyFrom(source, remap);
            var c = (BoxCollider)source;
            center = c.center;
            size = c.size;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;     // the axis: 0 x, 1 y, 2 z

        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * (2f * radius);
            size[direction] = Mathf.Max(height, 2f * radius);
            return new Bounds(center, size);
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            base.EngineCopyFrom(source, remap);
            var c = (CapsuleCollider)source;
            center = c.center;
            radius = c.radius;
            height = c.height;
            direction = c.direction;
        }
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool freezeRotation { get; set; }     // nothing rotates bodies here anyway

        // A force over one fixed step.
        public void AddForce(Vector3 force)
        {
            // Unity divides the force by mass and applies the change in the next physics step.
            // This stub adds force times the fixed step to velocity at once, as if the mass were
            // 1.
            velocity += force * Time.fixedDeltaTime;
        }

        internal override void EngineAwake()
        {
            if (!all.Contains(this)) all.Add(this);
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var r = (Rigidbody)source;
            isKinematic = r.isKinematic;
            useGravity = r.useGravity;
            freezeRotation = r.freezeRotation;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    // What a collider is told about the other one.
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>
        /// Read-only here, while Unity lets scripts set Physics.gravity.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        // Pairs that touched in the last step, with whether they touched as a trigger.
        static readonly Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        // One fixed step: bodies fall and move, then overlapping pairs are told.
        internal static void Step(float dt)
        {
            Rigidbody.all.RemoveAll(r => r == null);
            foreach (Rigidbody rb in Rigidbody.all.ToArray()) {
                if (rb == null || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                // Bodies move straight through each other and through static colliders, and only
                // messages are sent. Unity's solver would stop or push them.
                rb.transform.position += rb.velocity * dt;
            }

            Collider.all.RemoveAll(c => c == null);
            var live = Collider.all.FindAll(c => c.Live);
            var bounds = live.ConvertAll(c => c.bounds);
            var bodies = live.ConvertAll(c => c.attachedRigidbody);
            var now = new List<((Collider, Collider), bool)>();
            for (int i = 0; i < live.Count; i++) {
                for (int j = i + 1; j < live.Count; j++) {
                    Collider a = live[i], b = live[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    // Any pair with a body counts here, kinematic bodies included. In Unity, a
                    // kinematic body touching a static collider or another kinematic body gets no
                    // OnCollision messages, only trigger ones.
                    now.Add(((a, b), a.isTrigger || b.isTrigger));
                }
            }

            var old = new Dictionary<(Collider, Collider), bool>(touching, new PairComparer());
            touching.Clear();
            foreach (((Collider a, Collider b) pair, bool trigger) in now) {
                touching[pair] = trigger;
                bool was = old.TryGetValue(pair, out bool wasTrigger);
                old.Remove(pair);
                if (was && wasTrigger != trigger) Tell(pair.a, pair.b, wasTrigger, "Exit");
                Tell(pair.a, pair.b, trigger, was && wasTrigger == trigger ? "Stay" : "Enter");
            }
            // Pairs that parted; one whose collider dropped out (destroyed, disabled, inactive) is
            // forgotten without a word.
            foreach (KeyValuePair<(Collider a, Collider b), bool> gone in old)
                if (gone.Key.a.Live && gone.Key.b.Live) Tell(gone.Key.a, gone.Key.b, gone.Value, "Exit");
        }

        static void Tell(Collider a, Collider b, bool trigger, string phase)
        {
            if (trigger) {
                SendBoth(a, "OnTrigger" + phase, b);
                SendBoth(b, "OnTrigger" + phase, a);
                return;
            }
            Bounds ba = a.bounds, bb = b.bounds;
            Vector3 lo = Vector3.Max(ba.min, bb.min), hi = Vector3.Min(ba.max, bb.max);
            Vector3 point = (lo + hi) * 0.5f;
            SendBoth(a, "OnCollision" + phase, new Collision {
                collider = b, contacts = new[] { new ContactPoint { point = point } }
            });
            SendBoth(b, "OnCollision" + phase, new Collision {
                collider = a, contacts = new[] { new ContactPoint { point = point } }
            });
        }

        // To the collider's GameObject, and to its Rigidbody's when that is another one.
        static void SendBoth(Collider c, string message, object arg)
        {
            GameObject go = c.gameObject;
            Rigidbody rb = c.attachedRigidbody;
            go.SendToScripts(message, arg);
            if (rb != null && rb.gameObject != go) rb.gameObject.SendToScripts(message, arg);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(start, end - start), out hitInfo, Vector3.Distance(start, end), layerMask);
        }

        // Nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Sorted by distance here, while Unity returns RaycastAll hits in no set order.
            return Cast(origin, direction, maxDistance, layerMask).ToArray();
        }

        // Against the world bounds of enabled colliders (triggers too) on active GameObjects in the
        // mask, never layer 2; a collider the ray starts inside is not hit, as in the engine.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f) return hits;
            var ray = new Ray(origin, direction);
            foreach (Collider c in Collider.all.ToArray()) {
                if (!c.Live) continue;
                int layer = c.gameObject.layer;
                // Layer 2 is skipped even when the mask includes it. In Unity, a mask with that
                // layer set does hit colliders on it.
                if (layer == 2 || (layerMask & (1 << layer)) == 0) continue;
                // The test uses the axis-aligned world box, so a rotated box or a capsule can be
                // hit at the corners of that box. Unity tests the shape itself.
                Bounds b = c.bounds;
                if (b.Contains(origin) || !b.IntersectRay(ray, out float d) || d > maxDistance) continue;
                Vector3 p = ray.GetPoint(d);
                hits.Add(new RaycastHit { point = p, distance = d, collider = c });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        // Pairs by identity (a destroyed collider still finds its entry).
        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y) =>
                ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);

            public int GetHashCode((Collider, Collider) p) =>
                RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }
    }
}
