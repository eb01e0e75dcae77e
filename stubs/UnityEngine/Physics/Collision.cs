// Stand-in for UnityEngine's Collision and RaycastHit: what OnCollisionEnter/Exit and Physics.Raycast report.
namespace UnityEngine
{
    public class Collision
    {
        private readonly Collider m_Collider;
        private readonly Rigidbody m_Body;

        internal Collision(Collider collider, Rigidbody body)
        {
            m_Collider = collider;
            m_Body = body;
        }

        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Body;
        // The object hit: the one with the Rigidbody if the other collider has one, else the collider's own.
        public GameObject gameObject => m_Body != null ? m_Body.gameObject : m_Collider.gameObject;
        public Transform transform => m_Body != null ? m_Body.transform : m_Collider.transform;
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider => m_Collider;
        public Vector3 point => m_Point;
        public float distance => m_Distance;
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                Rigidbody rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }
}
