// Stand-in for Unity's Instantiate: clones an object tree as Unity's serializer would. Each GameObject of the tree gets a
// copy (same name, the root's with "(Clone)", tag, active flag, transform); each component a new instance of its type
// whose serialized fields (public or [SerializeField], not [NonSerialized], including private ones of base types) are
// copied: [Serializable] classes and structs, arrays and List<T> by value, deeply; references to objects and components
// inside the tree point at their clones, references outside (assets, prefabs, scene objects) stay. Other fields keep
// what the new instance's constructor gave them. Awake/OnEnable run once the whole clone is placed, if it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> serializableCache = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool hasParent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (hasParent && !Object.Alive(parent)) parent = null;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                // an asset (ScriptableObject, Material, ...): a new instance with its serialized fields
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = asset;
                CopyFields(original, asset, typeof(Object), map);
                // The asset clone gets no Awake or OnEnable here, while Unity calls both on a
                // copied ScriptableObject before Instantiate returns.
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var pairs = new List<(Component, Component)>();
            var clones = new List<GameObject>();
            GameObject root = CloneTree(srcRoot, map, pairs, clones);
            foreach (var (src, dst) in pairs) CopyFields(src, dst, typeof(Component), map);
            root.name = srcRoot.name + "(Clone)";

            Transform rt = root.transform, st = srcRoot.transform;
            if (hasParent && parent != null) rt.LinkParent(parent);
            if (placed)
            {
                rt.position = position;
                rt.rotation = rotation;
            }
            else if (!hasParent)
            {
                rt.localPosition = st.position;
                rt.localRotation = st.rotation;
            }

            foreach (GameObject go in clones) go.constructing = false;
            if (root.activeInHierarchy) Engine.ActivateTree(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs, List<GameObject> clones)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform, true);
            clones.Add(dst);
            dst.tag = src.tag;
            dst.SetActiveRaw(src.activeSelf);
            map[src] = dst;
            foreach (Component c in src.components)
            {
                if (c.isDestroyed) continue;
                Component copy;
                if (c is Transform) copy = dst.transform;
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    dst.Attach(copy);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.isDestroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, map, pairs, clones);
                childCopy.transform.LinkParent(dst.transform);
            }
            return dst;
        }

        // Copies the serialized fields declared on src's type and its bases below stopAt.
        private static void CopyFields(object src, object dst, Type stopAt, Dictionary<object, object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType(), stopAt))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth + 1));
        }

        private static FieldInfo[] SerializedFields(Type type, Type stopAt)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            FieldInfo[] result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        // What Unity's serializer keeps: primitives, enums, strings, engine objects, [Serializable] classes and structs,
        // and one-dimensional arrays and List<T> of those.
        private static bool IsSerializable(Type t)
        {
            if (serializableCache.TryGetValue(t, out bool known)) return known;
            bool ok;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) ok = true;
            else if (typeof(Object).IsAssignableFrom(t)) ok = true;
            else if (t.IsArray) ok = t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ok = IsElement(t.GetGenericArguments()[0]);
            else if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) ok = false;
            else ok = t.IsDefined(typeof(SerializableAttribute), false);
            serializableCache[t] = ok;
            return ok;
        }

        private static bool IsElement(Type t) =>
            !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);

        private static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            // A null field of a [Serializable] class type stays null in the clone; Unity's
            // serializer has no null for such classes and would give the clone a new empty
            // instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object clone) ? clone : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (depth > MaxDepth) return declared.IsValueType ? value : null;
            if (value is Array array)
            {
                Type elem = t.GetElementType();
                Array copy = Array.CreateInstance(elem, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), elem, map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, elem, map, depth + 1));
                return copy;
            }
            if (t.IsValueType)
            {
                object boxed = value; // already a boxed copy
                foreach (FieldInfo f in SerializedFields(t, typeof(ValueType)))
                {
                    Type ft = f.FieldType;
                    if (ft.IsPrimitive || ft.IsEnum) continue;
                    f.SetValue(boxed, CopyValue(f.GetValue(boxed), ft, map, depth + 1));
                }
                return boxed;
            }
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, typeof(object), map, depth);
            return instance;
        }
    }
}
