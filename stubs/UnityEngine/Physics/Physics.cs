// Stand-in for UnityEngine's Physics (gravity, Raycast) and the simulation the Engine runs each fixed step:
// bodies move by their velocity (gravity when useGravity and not kinematic), a solid moving body lands on solid colliders
// below it instead of falling through; then overlapping collider pairs (world bounds) where one side has a Rigidbody give
// OnTriggerEnter/Stay/Exit (one of them a trigger) or OnCollisionEnter/Stay/Exit (both solid, a non-kinematic body) to the
// scripts of both objects. As in Unity, a pair whose collider is disabled, deactivated or destroyed ends without Exit.
using System;
using System.Collections.Generic;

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
            var bodies = new List<Rigidbody>();
            foreach (Collider col in Engine.colliders)
                if (col.Live) colliders.Add(col);
            foreach (Rigidbody rb in Engine.bodies)
                if (!rb.isDestroyed && rb.gameObject.activeInHierarchy) bodies.Add(rb);

            var attached = new Dictionary<Collider, Rigidbody>();
            foreach (Collider col in colliders) attached[col] = col.attachedRigidbody;
            foreach (Rigidbody rb in bodies) Move(rb, dt, colliders, attached);
            Contacts(colliders, attached);
        }

        private static void Move(Rigidbody rb, float dt, List<Collider> colliders, Dictionary<Collider, Rigidbody> attached)
        {
            Transform t = rb.transform;
            if (rb.hasMoveTarget)
            {
                rb.hasMoveTarget = false;
                t.position = rb.moveTarget;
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

            var own = new List<Collider>();
            var before = new List<Bounds>();
            foreach (Collider c in colliders)
            {
                if (c.isTrigger || attached[c] != rb) continue;
                own.Add(c);
                before.Add(c.bounds);
            }

            t.position = t.position + v * dt;

            // land on solid colliders that were below
            if (v.y <= 0f && own.Count > 0)
            {
                float push = 0f;
                for (int i = 0; i < own.Count; i++)
                {
                    Bounds now = own[i].bounds;
                    foreach (Collider g in colliders)
                    {
                        if (g.isTrigger || attached[g] == rb) continue;
                        Bounds gb = g.bounds;
                        Vector3 n0 = now.min, n1 = now.max, g0 = gb.min, g1 = gb.max;
                        if (!(n0.x < g1.x && n1.x > g0.x && n0.z < g1.z && n1.z > g0.z)) continue;
                        if (before[i].min.y >= g1.y - 0.01f && n0.y < g1.y) push = Math.Max(push, g1.y - n0.y);
                    }
                }
                if (push > 0f)
                {
                    t.position = t.position + new Vector3(0f, push, 0f);
                    v.y = 0f;
                }
            }
            rb.linearVelocity = v;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
            return a0.x <= b1.x + Touch && a1.x >= b0.x - Touch
                && a0.y <= b1.y + Touch && a1.y >= b0.y - Touch
                && a0.z <= b1.z + Touch && a1.z >= b0.z - Touch;
        }

        private static void Contacts(List<Collider> colliders, Dictionary<Collider, Rigidbody> attached)
        {
            int n = colliders.Count;
            var bounds = new Bounds[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                bounds[i] = colliders[i].bounds;
                bodies[i] = attached[colliders[i]];
            }

            var now = new List<(Collider a, Collider b, bool trigger)>();
            var nowSet = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    if (!Overlap(bounds[i], bounds[j])) continue;
                    now.Add((colliders[i], colliders[j], trigger));
                    nowSet.Add((colliders[i], colliders[j]));
                }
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

        private static void Trigger(Collider a, Collider b, Func<Messages, System.Reflection.MethodInfo> message)
        {
            Deliver(a, message, b);
            Deliver(b, message, a);
        }

        private static void Collide(Collider a, Collider b, Func<Messages, System.Reflection.MethodInfo> message)
        {
            Deliver(a, message, new Collision(b, b.attachedRigidbody));
            Deliver(b, message, new Collision(a, a.attachedRigidbody));
        }

        // To the scripts (enabled or not) of the collider's object and, if elsewhere, of its Rigidbody's object.
        private static void Deliver(Collider self, Func<Messages, System.Reflection.MethodInfo> message, object arg)
        {
            if (self.isDestroyed) return;
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            DeliverTo(go, message, arg);
            if (rb != null && rb.gameObject != go) DeliverTo(rb.gameObject, message, arg);
        }

        private static void DeliverTo(GameObject go, Func<Messages, System.Reflection.MethodInfo> message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.isDestroyed || !go.activeInHierarchy || !(c is MonoBehaviour)) continue;
                System.Reflection.MethodInfo m = message(c.messages);
                if (m != null) Messages.Send(c, m, arg);
            }
        }
    }
}
