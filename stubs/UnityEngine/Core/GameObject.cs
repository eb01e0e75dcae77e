// Stand-in for UnityEngine's GameObject: a named, tagged object with a Transform and components, active or not.
// Components added to an object that is active in the hierarchy get Awake and OnEnable at once, as in Unity;
// SetActive runs OnEnable/OnDisable (and the first Awake) down the hierarchy and stops the coroutines of what goes inactive.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private string goName;
        private string goTag = "Untagged";
        private bool goActiveSelf = true;
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool constructing; // while Instantiate builds the clone: no messages yet
        internal bool beingDestroyed;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, false) { }

        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool constructing)
        {
            goName = name ?? "";
            this.constructing = constructing;
            Engine.Register(this);
            Transform t = rect ? new RectTransform() : new Transform();
            Attach(t);
            transformRef = t;
        }

        internal override string GetName() => goName;
        internal override void SetName(string value) => goName = value ?? "";

        public Transform transform => transformRef;
        public GameObject gameObject => this;

        public string tag
        {
            get => goTag;
            // Any string is stored here, and null becomes Untagged; Unity throws when the tag is
            // not defined in its tag list.
            set => goTag = value ?? "Untagged";
        }

        public bool CompareTag(string tag) => goTag == tag;

        public bool activeSelf => goActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformRef; t != null; t = t.parentRef)
                    if (!t.gameObject.goActiveSelf) return false;
                return !isDestroyed;
            }
        }

        internal void SetActiveRaw(bool value) => goActiveSelf = value;

        public void SetActive(bool value)
        {
            if (goActiveSelf == value || isDestroyed) return;
            bool before = activeInHierarchy;
            goActiveSelf = value;
            bool after = activeInHierarchy;
            if (constructing || before == after) return;
            if (after) Engine.ActivateTree(this);
            else Engine.DeactivateTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transformRef;
            if (componentType == typeof(RectTransform))
            {
                if (!(transformRef is RectTransform)) ReplaceTransformWithRect();
                return transformRef;
            }
            foreach (RequireComponent req in (RequireComponent[])componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (!constructing && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
            Engine.Register(c);
        }

        private void ReplaceTransformWithRect()
        {
            Transform old = transformRef;
            var rect = new RectTransform();
            rect.gameObjectRef = this;
            rect.CopyLocalFrom(old);
            rect.parentRef = old.parentRef;
            if (old.parentRef != null)
            {
                int i = old.parentRef.children.IndexOf(old);
                old.parentRef.children[i] = rect;
            }
            foreach (Transform child in old.children)
            {
                child.parentRef = rect;
                rect.children.Add(child);
            }
            old.children.Clear();
            Engine.MarkDestroyed(old);
            components[components.IndexOf(old)] = rect;
            Engine.Register(rect);
            transformRef = rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed) list.Add(t);
            return list.ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        // The first active object with that tag, in creation order (null if none).
        public static GameObject FindWithTag(string tag)
        {
            // No tag list is checked, so a tag that is not defined finds nothing and gives null in
            // this stub, where Unity throws.
            foreach (GameObject go in Engine.gameObjects)
                if (!go.isDestroyed && go.goTag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.gameObjects)
                if (!go.isDestroyed && go.goTag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
