// Stand-in for UnityEngine's Rigidbody and ForceMode: a body the physics step moves by its velocity (and gravity when
// useGravity and not kinematic). Forces are applied at the next fixed step; a kinematic body moves only by MovePosition.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        private Vector3 velocity;
        private Vector3 angular;
        internal Vector3 pendingAcceleration;
        internal Vector3 pendingVelocityChange;
        internal bool hasMoveTarget;
        internal Vector3 moveTarget;

        public float mass
        {
            get => m_Mass;
            set => m_Mass = Math.Max(value, 1e-7f);
        }

        public bool useGravity
        {
            get => m_UseGravity;
            set => m_UseGravity = value;
        }

        public bool isKinematic
        {
            get => m_IsKinematic;
            set => m_IsKinematic = value;
        }

        public Vector3 linearVelocity
        {
            get => velocity;
            set => velocity = value;
        }

        public Vector3 angularVelocity
        {
            get => angular;
            set => angular = value;
        }

        /// <summary>
        /// Reads and writes the Transform at once in this stub; in Unity, setting
        /// Rigidbody.position moves the body, and the Transform follows after the next physics
        /// step.
        /// </summary>
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / m_Mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / m_Mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }

        public void MovePosition(Vector3 position)
        {
            hasMoveTarget = true;
            moveTarget = position;
        }
    }
}
