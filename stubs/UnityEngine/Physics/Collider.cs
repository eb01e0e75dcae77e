// Stand-in for UnityEngine's Collider, BoxCollider and SphereCollider: shapes that the physics step overlaps by their
// world axis-aligned bounds (a rotated box by the box around it); a trigger only reports, a solid one also holds bodies up.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentRef)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>
        /// Computed for a disabled collider or inactive object too, unlike Unity, which gives an
        /// empty box for those.
        /// </summary>
        public Bounds bounds => ComputeBounds();

        internal virtual Bounds ComputeBounds() => new Bounds(transform.position, Vector3.zero);

        internal bool Live => !isDestroyed && m_Enabled && gameObjectRef != null && gameObjectRef.activeInHierarchy;

        // The world box around a local box (center, half size) under this object's transform.
        internal Bounds WorldBox(Vector3 center, Vector3 halfSize)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 e = new Vector3(Math.Abs(halfSize.x * s.x), Math.Abs(halfSize.y * s.y), Math.Abs(halfSize.z * s.z));
            Quaternion r = t.rotation;
            if (r.x == 0f && r.y == 0f && r.z == 0f) return new Bounds(t.TransformPoint(center), e * 2f);
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var world = new Vector3(
                Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
                Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
                Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
            return new Bounds(t.TransformPoint(center), world * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override Bounds ComputeBounds() => WorldBox(m_Center, m_Size * 0.5f);
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        internal override Bounds ComputeBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
        }
    }
}
