// Stand-in for UnityEngine.Physics: trigger events between overlapping colliders each fixed step, sphere overlap and
// ray queries. No forces or collisions are simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static HashSet<long> touching = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Component c in PlayerLoop.SceneComponents)
            {
                Collider col = c as Collider;
                if (col != null && col.Live) list.Add(col);
            }
            return list;
        }

        // A collider's world shape, worked out once per step.
        struct Shape
        {
            public Collider collider;
            public Bounds bounds;
            public bool sphere;
            public Vector3 center;
            public float radius;
            public Rigidbody body;

            public Shape(Collider c)
            {
                collider = c;
                body = c.attachedRigidbody;
                bounds = c.bounds;
                sphere = c.IsSphere;
                center = sphere ? c.WorldCenter : bounds.center;
                radius = sphere ? c.WorldRadius : 0f;
            }
        }

        static bool Overlap(Shape a, Shape b)
        {
            if (!a.bounds.Intersects(b.bounds)) return false;
            if (a.sphere && b.sphere) return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            if (a.sphere) return b.bounds.SqrDistance(a.center) <= a.radius * a.radius;
            if (b.sphere) return a.bounds.SqrDistance(b.center) <= b.radius * b.radius;
            // Two non-sphere colliders count as touching as soon as their axis-aligned bounds
            // meet, so rotated boxes or meshes can trigger here where Unity, which tests the real
            // shapes, would not.
            return true;
        }

        // One fixed step: OnTriggerEnter / OnTriggerStay / OnTriggerExit for pairs with at least one trigger.
        // Pairs whose collider was disabled, deactivated or destroyed are dropped without Exit, as in Unity.
        internal static void Step()
        {
            List<Collider> live = LiveColliders();
            if (touching.Count == 0 && !live.Exists(c => c.isTrigger)) return;
            Shape[] shapes = new Shape[live.Count];
            for (int i = 0; i < shapes.Length; i++) shapes[i] = new Shape(live[i]);
            // Sweep along x: only shapes whose x ranges overlap are compared.
            Array.Sort(shapes, (p, q) => p.bounds.min.x.CompareTo(q.bounds.min.x));
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>(), stayed = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < shapes.Length; i++)
                for (int j = i + 1; j < shapes.Length && shapes[j].bounds.min.x <= shapes[i].bounds.max.x; j++)
                {
                    Collider a = shapes[i].collider, b = shapes[j].collider;
                    // Only the trigger flags are checked here, while Unity also needs a Rigidbody
                    // on at least one of the two colliders before it sends any trigger message.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    // Colliders of one object or of one Rigidbody do not meet.
                    if (a.gameObject == b.gameObject || (shapes[i].body != null && shapes[i].body == shapes[j].body)) continue;
                    if (!Overlap(shapes[i], shapes[j])) continue;
                    long key = Key(a, b);
                    now.Add(key);
                    KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
                    if (touching.Contains(key)) stayed.Add(pair); else { entered.Add(pair); pairs[key] = pair; }
                }
            List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
            foreach (long key in touching)
                if (!now.Contains(key))
                {
                    KeyValuePair<Collider, Collider> pair = pairs[key];
                    if (pair.Key.Live && pair.Value.Live) exited.Add(pair);
                    pairs.Remove(key);
                }
            touching = now;
            foreach (var p in entered) Send(p, "OnTriggerEnter");
            foreach (var p in stayed) Send(p, "OnTriggerStay");
            foreach (var p in exited) Send(p, "OnTriggerExit");
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            SendTo(pair.Key, pair.Value, message);
            SendTo(pair.Value, pair.Key, message);
        }

        // To the scripts of the collider's object, and of its Rigidbody's object if that is another one.
        static void SendTo(Collider self, Collider other, string message)
        {
            if (self.destroyed) return;
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            foreach (GameObject target in rb != null && rb.gameObject != go ? new[] { go, rb.gameObject } : new[] { go })
                foreach (Component c in target.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed) Messages.Call(mb, message, other, true);
                }
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> hits = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape s = new Shape(c);
                // Non-sphere colliders are tested by their axis-aligned bounds, unlike Unity,
                // which tests the collider's real shape.
                bool overlap = s.sphere
                    ? (s.center - position).sqrMagnitude <= (s.radius + radius) * (s.radius + radius)
                    : s.bounds.SqrDistance(position) <= radius * radius;
                if (overlap) hits.Add(c);
            }
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                float d;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out d) || d > distance) continue;
                // Only collider is set on each hit, while Unity also fills in where and how far
                // along the ray it was hit.
                hits.Add(new RaycastHit { collider = c });
            }
            return hits.ToArray();
        }

        internal static void Reset()
        {
            touching.Clear();
            pairs.Clear();
        }
    }
}
