// Stand-in for UnityEngine's Object: the base of everything the engine owns (objects, components, assets).
// As in Unity, a destroyed object compares equal to null (==, != and the bool conversion), Destroy takes effect at the end
// of the frame (or t seconds of game time later), and Instantiate clones a whole object tree (see Cloner.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None = 0,
        InstanceID = 1,
    }

    public class Object
    {
        private string objectName = "";
        internal bool isDestroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value ?? "";

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        internal static bool Alive(Object o) => (object)o != null && !o.isDestroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = Alive(x), yAlive = Alive(y);
            if (!xAlive || !yAlive) return !xAlive && !yAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => Alive(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object =>
            (T)Cloner.Clone(original, null, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, true, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, true, true, position, rotation);

        // Components on active objects (Behaviours only when enabled), in creation order; GameObjects that are active.
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject go in Engine.gameObjects)
                    if (!go.isDestroyed && go.activeInHierarchy) found.Add((T)(Object)go);
                return found.ToArray();
            }
            foreach (Component c in Engine.components)
            {
                if (c.isDestroyed || !(c is T t)) continue;
                if (!c.gameObject.activeInHierarchy) continue;
                if (c is Behaviour b && !b.enabled) continue;
                found.Add(t);
            }
            return found.ToArray();
        }
    }
}
