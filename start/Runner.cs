using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CartoonFX;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Turns the typed lines into device input, clicks and frames, and prints what the screen shows. A click reaches only a
// control that no screen, overlay or lock covers (see Covered).
public class Runner
{
    private readonly TextWriter output;

    public Runner(TextWriter output)
    {
        this.output = output;
    }

    public void Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "press":
                Engine.SetAction(w[1], true);
                Engine.Step();
                Engine.SetAction(w[1], false);
                break;
            case "hold":
                string held = rest.Substring(0, rest.LastIndexOf(' '));
                if (SceneBuilder.ActionNames.Contains(held, StringComparer.OrdinalIgnoreCase))
                {
                    Engine.SetAction(held, true);
                    Engine.Run(Num(w[w.Length - 1]));
                    Engine.SetAction(held, false);
                }
                else Click(held, Num(w[w.Length - 1]));
                break;
            case "move":
                Engine.SetValue("Movement", new Vector2(Num(w[1]), Num(w[2])));
                Engine.Run(Num(w[3]));
                Engine.SetValue("Movement", Vector2.zero);
                break;
            case "wheel":
                Engine.SetValue("MouseWheel", new Vector2(0, Num(w[1])));
                Engine.Step();
                Engine.SetValue("MouseWheel", Vector2.zero);
                break;
            case "click":
                Click(rest, 0f);
                break;
            case "slide":
                Find<Slider>(rest.Substring(0, rest.LastIndexOf(' ')), 0).value = Num(w[w.Length - 1]);
                Engine.Step();
                break;
            case "choose":
                Find<TMP_Dropdown>(rest.Substring(0, rest.LastIndexOf(' ')), 0).value = (int)Num(w[w.Length - 1]);
                Engine.Step();
                break;
            case "wait":
                Engine.Run(Num(w[1]));
                break;
            case "screen":
                output.Write(Screen());
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// What the screen shows, one a line with its object's name: every active text; each particle text while its effect
    /// plays; each active image or sprite renderer that shows a sprite, as [sprite]; each active camera's size.
    /// </summary>
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var t in UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None))
        {
            if (string.IsNullOrEmpty(t.text)) continue;
            sb.Append(t.gameObject.name).Append(": ").Append(t.text.Replace("\n", "\n    ")).Append('\n');
        }
        foreach (var p in UnityEngine.Object.FindObjectsByType<CFXR_ParticleText>(FindObjectsSortMode.None))
        {
            if (!string.IsNullOrEmpty(p.Text)) sb.Append(p.gameObject.name).Append(": ").Append(p.Text).Append('\n');
        }
        foreach (var i in UnityEngine.Object.FindObjectsByType<Image>(FindObjectsSortMode.None))
        {
            if (i.sprite != null && i.color.a > 0f) sb.Append(i.gameObject.name).Append(": [").Append(i.sprite.name).Append("]\n");
        }
        foreach (var r in UnityEngine.Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None))
        {
            if (r.enabled && r.sprite != null && r.color.a > 0f) sb.Append(r.gameObject.name).Append(": [").Append(r.sprite.name).Append("]\n");
        }
        foreach (var c in UnityEngine.Object.FindObjectsByType<Camera>(FindObjectsSortMode.None))
        {
            sb.Append(c.gameObject.name).Append(": size ").Append(c.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture)).Append('\n');
        }
        return sb.ToString();
    }

    // A click, or with a time a hold: the pointer goes down on the control, stays for that long and comes up (the scene's
    // pointer-down and -up wiring, then the button's click or the toggle's change).
    private void Click(string arg, float seconds)
    {
        string name = NameOf(arg, out int n);
        Selectable target = (Selectable)Find<Button>(name, n, quiet: true) ?? Find<Toggle>(name, n, quiet: true);
        if (target == null)
        {
            output.WriteLine("no button: " + arg);
            return;
        }
        var trigger = target.GetComponent<EventTrigger>();
        Send(trigger, EventTriggerType.PointerDown);
        Engine.Run(seconds);
        Send(trigger, EventTriggerType.PointerUp);
        if (target is Button button) button.onClick.Invoke();
        else if (target is Toggle toggle) toggle.isOn = !toggle.isOn;
        Engine.Step();
    }

    private static void Send(EventTrigger trigger, EventTriggerType type)
    {
        if (trigger == null) return;
        foreach (var entry in trigger.triggers)
        {
            if (entry.eventID == type) entry.callback.Invoke();
        }
    }

    // The stand-in's raycast. There is no layout here, so an image covers the area of its parent only when its
    // RectTransform is stretched over that parent (anchors (0,0) to (1,1): a screen's background, an overlay, a lock);
    // a parent stretched in turn widens it, up to the canvas, that is the whole screen. Other images (icons, gauges, a
    // button's own) cover nothing. A control is covered by such an active image that takes raycasts, lies in its area,
    // and is drawn after the control: in hierarchy order, a parent before its children and earlier siblings first. The
    // control's own children (its label, its images) are part of it and never cover it.
    private static bool Covered(Component control)
    {
        foreach (var image in UnityEngine.Object.FindObjectsByType<Image>(FindObjectsSortMode.None))
        {
            if (!image.raycastTarget || !Stretched(image.transform)) continue;
            Transform area = image.transform.parent;
            while (Stretched(area)) area = area.parent;
            if (Under(control.transform, area) && DrawnBefore(control.transform, image.transform)) return true;
        }
        return false;
    }

    private static bool Stretched(Transform t) =>
        t is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == new Vector2(1f, 1f);

    private static bool Under(Transform t, Transform ancestor)
    {
        for (; t != null; t = t.parent) if (t == ancestor) return true;
        return false;
    }

    // a before b, b being neither a, inside a, nor one of a's parents: where their paths part, a's branch comes first
    private static bool DrawnBefore(Transform a, Transform b)
    {
        List<Transform> pa = PathOf(a), pb = PathOf(b);
        int i = 0;
        while (i < pa.Count && i < pb.Count && pa[i] == pb[i]) i++;
        if (i == 0 || i == pa.Count || i == pb.Count) return false;
        return SiblingIndex(pa[i]) < SiblingIndex(pb[i]);
    }

    private static List<Transform> PathOf(Transform t)
    {
        var path = new List<Transform>();
        for (; t != null; t = t.parent) path.Insert(0, t);
        return path;
    }

    private static int SiblingIndex(Transform t)
    {
        for (int i = 0; i < t.parent.childCount; i++) if (t.parent.GetChild(i) == t) return i;
        return -1;
    }

    // "Stage 2/Button 2": the last word, when it is a number, picks the n-th (from 1) of those that share the name.
    private static string NameOf(string arg, out int n)
    {
        n = 0;
        int sp = arg.LastIndexOf(' ');
        if (sp > 0 && int.TryParse(arg.Substring(sp + 1), out int k))
        {
            n = k - 1;
            return arg.Substring(0, sp);
        }
        return arg;
    }

    private static bool PathMatches(Transform t, string path)
    {
        string[] parts = path.Split('/');
        for (int i = parts.Length - 1; i >= 0; i--)
        {
            if (t == null || t.gameObject.name != parts[i]) return false;
            t = t.parent;
        }
        return true;
    }

    private T Find<T>(string path, int n, bool quiet = false) where T : Selectable
    {
        List<T> found = Engine.AllGameObjects
            .Where(g => g.activeInHierarchy && PathMatches(g.transform, path))
            .Select(g => g.GetComponent<T>())
            .Where(c => c != null && c.enabled && c.IsInteractable())
            .ToList();
        if (n < found.Count && !Covered(found[n])) return found[n];
        if (!quiet) output.WriteLine("not found: " + path);
        return null;
    }

    private static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
