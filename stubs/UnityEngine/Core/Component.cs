// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: parts of a GameObject; Behaviours can be switched off;
// MonoBehaviours run coroutines. The engine calls their messages (Awake, OnEnable, Start, Update, ...) by reflection.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;
        internal Messages messages;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef?.transformRef;

        internal override string GetName() => gameObjectRef != null ? gameObjectRef.name : base.GetName();
        internal override void SetName(string value)
        {
            if (gameObjectRef != null) gameObjectRef.name = value;
            else base.SetName(value);
        }

        public string tag
        {
            get => gameObjectRef.tag;
            set => gameObjectRef.tag = value;
        }

        public bool CompareTag(string tag) => gameObjectRef.CompareTag(tag);

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool enableCalled; // OnEnable has run and OnDisable not since

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (isDestroyed || gameObjectRef == null || gameObjectRef.constructing || !gameObjectRef.activeInHierarchy) return;
                if (value) Engine.Awaken(this);
                else Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !isDestroyed && gameObjectRef != null && gameObjectRef.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield. As in Unity, an inactive object cannot start one (error, null).
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObjectRef == null || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }
}
