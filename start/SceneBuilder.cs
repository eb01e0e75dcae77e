using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Makes the scene in code, as the Unity scene would hold it: objects, components, their fields, the data assets and
/// the prefabs. The scene root stays inactive while it is built, so every Awake sees its fields set, as at a scene load.
/// Each part of the game has its own file (SceneBuilder.*.cs) with its Build method.
/// </summary>
public static partial class SceneBuilder
{
    public static Transform Root;    // the scene
    public static Transform Canvas;  // the UI
    public static Transform Prefabs; // inactive holder of the prefabs that pools and lists instantiate

    public static void Build()
    {
        Engine.Reset();
        Root = new GameObject("Scene").transform;
        Root.gameObject.SetActive(false);
        Canvas = Obj("Canvas", Root).transform;
        Prefabs = new GameObject("Prefabs").transform;
        Prefabs.gameObject.SetActive(false);

        BuildCore();
        BuildManagersCore();
        BuildStatus();
        BuildShops();
        BuildSelect();
        BuildStage();
        BuildInStage();
        BuildEnd();
        BuildExtras();
        BuildOverlays();

        foreach (var go in Engine.AllGameObjects.ToList())
        {
            foreach (var c in go.GetComponents<MonoBehaviour>()) Fill(c);
        }
        Root.gameObject.SetActive(true);
    }

    // each part of the game wires its screens and data in its own file
    static partial void BuildStatus();   // options, the status screen, presets (SceneBuilder.Status.cs)
    static partial void BuildShops();    // the four shops (SceneBuilder.Shops.cs)
    static partial void BuildSelect();   // loadout, character, colour, crystal, support and title screens (SceneBuilder.Select.cs)
    static partial void BuildStage();    // stage select, stages, enemies, pools, HUD (SceneBuilder.Stage.cs)
    static partial void BuildInStage();  // support skill, buffs, candy, chests, gimmicks (SceneBuilder.InStage.cs)
    static partial void BuildEnd();      // clear, game over, result (SceneBuilder.End.cs)
    static partial void BuildExtras();   // achievements, encyclopedia, NPCs, story, credits, tutorial, codes, minimap (SceneBuilder.Extras.cs)

    // ---- helpers ----

    public static GameObject Obj(string name, Transform parent, bool active = true, string tag = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null && (parent is RectTransform || parent == Canvas)) go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>The one component of that type in the scene, made on an object of its name under the root if no part made it yet.</summary>
    public static T Get<T>() where T : Component
    {
        foreach (var go in Engine.AllGameObjects)
        {
            if (go.GetComponent<T>() is T found && found != null && !IsUnder(go.transform, Prefabs)) return found;
        }
        return Obj(typeof(T).Name, Root).AddComponent<T>();
    }

    static bool IsUnder(Transform t, Transform parent)
    {
        for (; t != null; t = t.parent) if (t == parent) return true;
        return false;
    }

    /// <summary>Sets a field (public or private, declared on the type or a base type) as the inspector would.</summary>
    public static T Set<T>(T target, string field, object value)
    {
        FieldInfo f = null;
        for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
        {
            f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        }
        if (f == null) throw new MissingFieldException(target.GetType().Name, field);
        f.SetValue(target, Convert(value, f.FieldType));
        return target;
    }

    public static object Get(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        if (value is IEnumerable items && !(value is string))
        {
            var list = items.Cast<object>().ToList();
            if (type.IsArray)
            {
                var a = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) a.SetValue(Convert(list[i], type.GetElementType()), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var o in list) l.Add(Convert(o, type.GetGenericArguments()[0]));
                return l;
            }
        }
        if (value is Component c && typeof(GameObject) == type) return c.gameObject;
        if (value is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
        if (type.IsEnum) return Enum.ToObject(type, value);
        return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }

    public static Sprite Sprite(string name) => new Sprite { name = name };

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = Add<TextMeshProUGUI>(Obj(name, parent));
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, bool active = true)
    {
        return Add<Image>(Obj(name, parent, active));
    }

    public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = null)
    {
        var go = Obj(name, parent);
        Add<Image>(go);
        var b = Add<Button>(go);
        if (onClick != null) b.onClick.AddListener(onClick);
        if (label != null) Text("Text", go.transform, label);
        return b;
    }

    /// <summary>A button with a label in both languages.</summary>
    public static Button LangButton(string name, Transform parent, UnityAction onClick, string jp, string eng)
    {
        var b = Button(name, parent, onClick);
        Lang(Text("Label", b.transform), jp, eng);
        return b;
    }

    /// <summary>
    /// A panel: an inactive object with a CanvasGroup (the screens fade it and tell open from activeSelf) and a background
    /// over what lies under it.
    /// </summary>
    public static CanvasGroup Panel(string name, Transform parent = null, bool active = false)
    {
        return Add<CanvasGroup>(Backdrop(Obj(name, parent ?? Canvas, active)).gameObject);
    }

    /// <summary>An image stretched over its object's parent (a screen's background, an overlay): it takes the clicks there.</summary>
    public static Image Backdrop(GameObject go)
    {
        var rect = Add<RectTransform>(go);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = new Vector2(1f, 1f);
        return Add<Image>(go);
    }

    /// <summary>
    /// What a part left unset gets what the scene's objects would hold: a serialized list, array, string or [Serializable]
    /// class is never null in Unity; a missing UI or effect reference becomes a child object named after the field
    /// (GameObjects inactive, as panels and markers start hidden); a missing reference to one of the game's types points at
    /// the scene's one instance of it (prefabs aside); missing art is a blank placeholder named after the field.
    /// </summary>
    static void Fill(MonoBehaviour c)
    {
        if (c.GetType().Assembly != typeof(GM).Assembly || c.GetType().Namespace != null) return; // the game's own scripts, not the stand-ins
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                if (f.GetValue(c) != null) continue;
                object v = Default(f.FieldType, f.Name, c.transform);
                if (v != null) f.SetValue(c, v);
            }
        }
    }

    static object Default(Type type, string name, Transform owner)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type == typeof(GameObject)) return Obj(name, owner, false);
        if (type == typeof(Transform)) return Obj(name, owner).transform;
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type == typeof(TMP_Text)) type = typeof(TextMeshProUGUI);
            if (type == typeof(Collider)) type = typeof(BoxCollider);
            if (type == typeof(Renderer)) type = typeof(MeshRenderer);
            if (type.Namespace != null && !type.IsAbstract) return Obj(name, owner).AddComponent(type);
            var found = Engine.AllGameObjects.Where(g => !IsUnder(g.transform, Prefabs)).Select(g => g.GetComponent(type)).Where(x => x != null).ToList();
            return found.Count == 1 ? found[0] : null;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            var o = (UnityEngine.Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }
        if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
        {
            return Activator.CreateInstance(type);
        }
        return null;
    }

    /// <summary>An Animator whose states have lengths and animation events, as clips would give them.</summary>
    public static Animator Anime(GameObject go, params string[] states)
    {
        var a = Add<Animator>(go);
        foreach (var s in states) a.AddState(s, 1f);
        return a;
    }
}
