// Stand-in for UnityEngine's Physics (gravity, Raycast) and the simulation the Engine runs each fixed step:
// bodies move by their velocity (gravity when useGravity and not kinematic), a solid moving body lands on solid colliders
// below it instead of falling through; then overlapping collider pairs (world bounds) where one side has a Rigidbody give
// OnTriggerEnter/Stay/Exit (one of them a trigger) or OnCollisionEnter/Stay/Exit (both solid, a non-kinematic body) to the
// scripts of both objects. As in Unity, a pair whose collider is disabled, deactivated or destroyed ends without Exit.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // The nearest collider (trigger or not) whose bounds the ray enters within maxDistance; a collider that holds the
        // origin is not hit, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f) return false;
            float best = float.PositiveInfinity;
            foreach (Collider col in Engine.colliders.ToArray())
            {
                if (!col.Live) continue;
                // Tests only the collider's world axis-aligned bounds, so a sphere or rotated box
                // is hit on its enclosing box, unlike Unity, which hits the shape itself.
                if (!RayBox(origin, dir, col.bounds, out float t) || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo.m_Collider = col;
                hitInfo.m_Distance = t;
                hitInfo.m_Point = origin + dir * t;
            }
            return hitInfo.m_Collider != null;
        }

        // Distance at which the ray enters the box; false if it misses or starts inside.
        private static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float enter)
        {
            enter = 0f;
            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            Vector3 lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                double oi = o[i], di = d[i];
                if (Math.Abs(di) < 1e-12)
                {
                    if (oi < lo[i] || oi > hi[i]) return false;
                    continue;
                }
                double t1 = (lo[i] - oi) / di, t2 = (hi[i] - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
            }
            if (tMax < tMin || tMin < 0) return false;
            enter = (float)tMin;
            return true;
        }
    }

    internal static class PhysicsWorld
    {
        private const float Touch = 1e-3f;

        // a world axis-aligned box as plain floats
        private struct Box
        {
            public float x0, y0, z0, x1, y1, z1;

            public Box(Bounds b)
            {
                Vector3 lo = b.min, hi = b.max;
                x0 = lo.x; y0 = lo.y; z0 = lo.z; x1 = hi.x; y1 = hi.y; z1 = hi.z;
            }

            public void Shift(Vector3 d)
            {
                x0 += d.x; x1 += d.x; y0 += d.y; y1 += d.y; z0 += d.z; z1 += d.z;
            }

            public bool Overlaps(in Box o) =>
                x0 <= o.x1 + Touch && x1 >= o.x0 - Touch && y0 <= o.y1 + Touch && y1 >= o.y0 - Touch && z0 <= o.z1 + Touch && z1 >= o.z0 - Touch;
        }

        private static List<(Collider a, Collider b, bool trigger)> pairs = new List<(Collider, Collider, bool)>();
        private static HashSet<(Collider, Collider)> pairSet = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            pairs.Clear();
            pairSet.Clear();
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
        }

        internal static void Simulate(float dt)
        {
            var colliders = new List<Collider>();
            foreach (Collider col in Engine.colliders)
                if (col.Live) colliders.Add(col);
            int n = colliders.Count;
            var boxes = new Box[n];
            var owner = new Rigidbody[n];
            var own = new Dictionary<Rigidbody, List<int>>();
            for (int i = 0; i < n; i++)
            {
                boxes[i] = new Box(colliders[i].bounds);
                Rigidbody rb = colliders[i].attachedRigidbody;
                owner[i] = rb;
                if (rb == null) continue;
                if (!own.TryGetValue(rb, out List<int> list)) own[rb] = list = new List<int>();
                list.Add(i);
            }

            foreach (Rigidbody rb in Engine.bodies.ToArray())
            {
                if (rb.isDestroyed || !rb.gameObject.activeInHierarchy) continue;
                own.TryGetValue(rb, out List<int> mine);
                Move(rb, dt, colliders, boxes, owner, mine ?? new List<int>());
            }
            Contacts(colliders, boxes, owner);
        }

        private static void Shift(List<int> mine, Box[] boxes, Vector3 d)
        {
            foreach (int i in mine) boxes[i].Shift(d);
        }

        private static void Move(Rigidbody rb, float dt, List<Collider> colliders, Box[] boxes, Rigidbody[] owner, List<int> mine)
        {
            Transform t = rb.transform;
            if (rb.hasMoveTarget)
            {
                rb.hasMoveTarget = false;
                Vector3 from = t.position;
                t.position = rb.moveTarget;
                Shift(mine, boxes, t.position - from);
            }
            if (rb.isKinematic)
            {
                rb.pendingAcceleration = Vector3.zero;
                rb.pendingVelocityChange = Vector3.zero;
                return;
            }
            Vector3 v = rb.linearVelocity + rb.pendingVelocityChange;
            Vector3 a = rb.pendingAcceleration + (rb.useGravity ? Physics.gravity : Vector3.zero);
            rb.pendingAcceleration = Vector3.zero;
            rb.pendingVelocityChange = Vector3.zero;
            v += a * dt;

            var solid = new List<int>();
            var bottoms = new List<float>();
            foreach (int i in mine)
            {
                if (colliders[i].isTrigger) continue;
                solid.Add(i);
                bottoms.Add(boxes[i].y0);
            }

            Vector3 step = v * dt;
            t.position = t.position + step;
            Shift(mine, boxes, step);

            // land on solid colliders that were below
            if (v.y <= 0f && solid.Count > 0)
            {
                float push = 0f;
                for (int k = 0; k < solid.Count; k++)
                {
                    Box b = boxes[solid[k]];
                    for (int j = 0; j < boxes.Length; j++)
                    {
                        ref Box g = ref boxes[j];
                        if (!(b.x0 < g.x1 && b.x1 > g.x0 && b.z0 < g.z1 && b.z1 > g.z0)) continue;
                        if (ReferenceEquals(owner[j], rb) || colliders[j].isTrigger) continue;
                        // A collider is landed on only if the body's bottom was no more than 0.01
                        // below its top before the step, and a deeper overlap is left as is, where
                        // Unity would push the solids apart; for example, a bottom at 1.005 before
                        // the step, a top at 1 and a bottom at 0.9 after it give a push of 0.1.
                        if (bottoms[k] >= g.y1 - 0.01f && b.y0 < g.y1) push = Math.Max(push, g.y1 - b.y0);
                    }
                }
                if (push > 0f)
                {
                    var up = new Vector3(0f, push, 0f);
                    t.position = t.position + up;
                    Shift(mine, boxes, up);
                    v.y = 0f;
                }
            }
            rb.linearVelocity = v;
        }

        private static void Contacts(List<Collider> colliders, Box[] boxes, Rigidbody[] owner)
        {
            int n = colliders.Count;
            // sweep along x, then keep the pairs in creation order
            var order = new int[n];
            for (int i = 0; i < n; i++) order[i] = i;
            Array.Sort(order, (p, q) => boxes[p].x0.CompareTo(boxes[q].x0) != 0 ? boxes[p].x0.CompareTo(boxes[q].x0) : p.CompareTo(q));
            var found = new List<(int i, int j)>();
            var open = new List<int>();
            foreach (int k in order)
            {
                open.RemoveAll(o => boxes[o].x1 + Touch < boxes[k].x0 - Touch);
                foreach (int o in open)
                {
                    int i = Math.Min(o, k), j = Math.Max(o, k);
                    Rigidbody ra = owner[i], rb = owner[j];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    if (!boxes[i].Overlaps(boxes[j])) continue;
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    found.Add((i, j));
                }
                open.Add(k);
            }
            found.Sort((p, q) => p.i != q.i ? p.i.CompareTo(q.i) : p.j.CompareTo(q.j));

            var now = new List<(Collider a, Collider b, bool trigger)>();
            var nowSet = new HashSet<(Collider, Collider)>();
            foreach (var (i, j) in found)
            {
                now.Add((colliders[i], colliders[j], colliders[i].isTrigger || colliders[j].isTrigger));
                nowSet.Add((colliders[i], colliders[j]));
            }

            List<(Collider a, Collider b, bool trigger)> previous = pairs;
            HashSet<(Collider, Collider)> previousSet = pairSet;
            pairs = now;
            pairSet = nowSet;

            foreach (var p in now)
            {
                bool had = previousSet.Contains((p.a, p.b));
                if (p.trigger)
                {
                    if (!had) Trigger(p.a, p.b, m => m.OnTriggerEnter);
                    else Trigger(p.a, p.b, m => m.OnTriggerStay);
                }
                else
                {
                    if (!had) Collide(p.a, p.b, m => m.OnCollisionEnter);
                    else Collide(p.a, p.b, m => m.OnCollisionStay);
                }
            }
            foreach (var p in previous)
            {
                if (nowSet.Contains((p.a, p.b)) || !p.a.Live || !p.b.Live) continue;
                if (p.trigger) Trigger(p.a, p.b, m => m.OnTriggerExit);
                else Collide(p.a, p.b, m => m.OnCollisionExit);
            }
        }

        private static void Trigger(Collider a, Collider b, Func<Messages, MethodInfo> message)
        {
            Deliver(a, message, b);
            Deliver(b, message, a);
        }

        private static void Collide(Collider a, Collider b, Func<Messages, MethodInfo> message)
        {
            Deliver(a, message, new Collision(b, b.attachedRigidbody));
            Deliver(b, message, new Collision(a, a.attachedRigidbody));
        }

        // To the scripts (enabled or not) of the collider's object and, if elsewhere, of its Rigidbody's object.
        private static void Deliver(Collider self, Func<Messages, MethodInfo> message, object arg)
        {
            if (self.isDestroyed) return;
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            DeliverTo(go, message, arg);
            if (rb != null && rb.gameObject != go) DeliverTo(rb.gameObject, message, arg);
        }

        private static void DeliverTo(GameObject go, Func<Messages, MethodInfo> message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.isDestroyed || !go.activeInHierarchy || !(c is MonoBehaviour)) continue;
                MethodInfo m = message(c.messages);
                if (m != null) Messages.Send(c, m, arg);
            }
        }
    }
}
