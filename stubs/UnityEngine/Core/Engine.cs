// The stand-in engine's runtime (not a Unity API): it keeps every object, runs frames the way Unity's player loop does,
// and holds the input device state. Used by the start program, the tests and the other stand-ins.
// One frame (Step): input edges; the clock (deltaTime = FrameTime * timeScale); Start for components before their first
// FixedUpdate/Update; FixedUpdate and physics for each fixed step the scaled time needs (none while timeScale is 0); Update;
// coroutines; Animators and their events; TweenTick; LateUpdate; then the objects destroyed this frame (or whose
// Destroy(obj, t) is due) get OnDisable/OnDestroy and go.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        private static readonly List<Component> fixedUpdaters = new List<Component>();
        private static readonly List<Component> updaters = new List<Component>();
        private static readonly List<Component> lateUpdaters = new List<Component>();
        private static readonly List<Component> pendingStart = new List<Component>();
        private static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static bool anyDestroyed;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<(Object obj, double due)> delayedDestroys = new List<(Object, double)>();

        internal static double scaledClock;
        internal static double unscaledClock;
        private static double fixedAccumulator;

        private static readonly Dictionary<string, bool> actionDown = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, bool> actionWasDown = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> pressedThisFrame = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> releasedThisFrame = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Vector2> actionValues = new Dictionary<string, Vector2>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Raised at the end of Reset: library stand-ins clear their own state.</summary>
        public static event Action Resetting;

        /// <summary>Raised once a frame with (scaled delta, unscaled delta), after coroutines and before LateUpdate.</summary>
        public static event Action<float, float> TweenTick;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Frames run since the last Reset.</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Exceptions thrown by scripts (messages, coroutines, events) since the last Reset; each is printed.</summary>
        public static int ExceptionCount { get; private set; }

        /// <summary>Every live GameObject, active or not, in creation order (a snapshot).</summary>
        public static IEnumerable<GameObject> AllGameObjects => gameObjects.Where(g => !g.isDestroyed).ToArray();

        // ---- the device stand-in ----

        /// <summary>Button state of an action as the next Step() sees it; pressed/released edges are computed per frame.</summary>
        public static void SetAction(string action, bool down) => actionDown[action] = down;

        /// <summary>Value of an action (Movement, MouseWheel, Look); it stays until changed.</summary>
        public static void SetValue(string action, Vector2 value) => actionValues[action] = value;

        internal static bool IsDown(string action) => actionDown.TryGetValue(action, out bool d) && d;
        internal static bool WasPressed(string action) => pressedThisFrame.Contains(action);
        internal static bool WasReleased(string action) => releasedThisFrame.Contains(action);
        internal static Vector2 ValueOf(string action) => actionValues.TryGetValue(action, out Vector2 v) ? v : Vector2.zero;

        // ---- running ----

        /// <summary>Destroys every object at once (no messages) and clears the clock, coroutines, physics and input.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects) go.isDestroyed = true;
            foreach (Component c in components) c.isDestroyed = true;
            gameObjects.Clear();
            components.Clear();
            fixedUpdaters.Clear();
            updaters.Clear();
            lateUpdaters.Clear();
            pendingStart.Clear();
            animators.Clear();
            colliders.Clear();
            bodies.Clear();
            anyDestroyed = false;
            foreach (Coroutine co in coroutines) co.done = true;
            coroutines.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            PhysicsWorld.Reset();
            actionDown.Clear();
            actionWasDown.Clear();
            pressedThisFrame.Clear();
            releasedThisFrame.Clear();
            actionValues.Clear();
            scaledClock = 0;
            unscaledClock = 0;
            fixedAccumulator = 0;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            RenderSettings.skybox = null;
            QuitRequested = false;
            FrameCount = 0;
            ExceptionCount = 0;
            Resetting?.Invoke();
        }

        /// <summary>Runs frames for that many seconds of unscaled time: ceil(seconds * 60) frames.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            FrameCount++;
            ComputeInputEdges();

            float scale = Math.Max(0f, Time.timeScale);
            // Every frame is exactly 1/60 s of unscaled time, whatever the wall clock does, while
            // Unity measures the real time between frames; so Run(1) always gives 60 frames, and
            // 60 × 1/60 of scaled time is about 1 s when timeScale is 1.
            float dt = FrameTime * scale;
            Time.deltaTime = dt;
            Time.unscaledDeltaTime = FrameTime;
            scaledClock += dt;
            unscaledClock += FrameTime;
            Time.time = (float)scaledClock;
            Time.unscaledTime = (float)unscaledClock;

            StartPending();

            if (scale > 0f)
            {
                fixedAccumulator += dt;
                while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    // Only deltaTime is switched for FixedUpdate; Time.time keeps the frame's
                    // scaled clock, while Unity returns Time.fixedTime from Time.time inside
                    // FixedUpdate.
                    Time.deltaTime = Time.fixedDeltaTime;
                    foreach (Component c in fixedUpdaters.ToArray())
                        if (Runs(c)) Messages.Send(c, c.messages.FixedUpdate);
                    PhysicsWorld.Simulate(Time.fixedDeltaTime);
                    Time.deltaTime = dt;
                }
            }

            StartPending(); // those made by FixedUpdate or physics messages
            foreach (Component c in updaters.ToArray())
                if (Runs(c)) Messages.Send(c, c.messages.Update);

            RunCoroutines();

            foreach (Animator a in animators.ToArray())
                if (a.isActiveAndEnabled) a.Tick(dt, FrameTime);

            try { TweenTick?.Invoke(dt, FrameTime); }
            catch (Exception e) { ReportException(e); }

            foreach (Component c in lateUpdaters.ToArray())
                if (Runs(c)) Messages.Send(c, c.messages.LateUpdate);

            EndOfFrame();
        }

        private static void ComputeInputEdges()
        {
            pressedThisFrame.Clear();
            releasedThisFrame.Clear();
            foreach (string action in actionDown.Keys.Union(actionWasDown.Keys, StringComparer.OrdinalIgnoreCase).ToArray())
            {
                bool now = IsDown(action);
                bool before = actionWasDown.TryGetValue(action, out bool b) && b;
                if (now && !before) pressedThisFrame.Add(action);
                if (!now && before) releasedThisFrame.Add(action);
                actionWasDown[action] = now;
            }
        }

        // Started, enabled and on an active object.
        private static bool Runs(Component c) => c.started && c is Behaviour b && b.enableCalled && !c.isDestroyed;

        // Start for the enabled components that have not had it (those enabled by a Start get theirs in the same frame).
        private static void StartPending()
        {
            for (int pass = 0; pass < 100 && pendingStart.Count > 0; pass++)
            {
                Component[] due = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Component c in due)
                {
                    if (c.started || c.isDestroyed || !(c is Behaviour b) || !b.enableCalled) continue;
                    c.started = true;
                    Messages.Send(c, c.messages.Start);
                }
            }
        }

        // ---- registry and lifecycle ----

        internal static void Register(GameObject go) => gameObjects.Add(go);

        internal static void Register(Component c)
        {
            c.messages = Messages.For(c.GetType());
            components.Add(c);
            if (c.messages.FixedUpdate != null) fixedUpdaters.Add(c);
            if (c.messages.Update != null) updaters.Add(c);
            if (c.messages.LateUpdate != null) lateUpdaters.Add(c);
            if (c is Animator a) animators.Add(a);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Rigidbody rb) bodies.Add(rb);
        }

        internal static void MarkDestroyed(Component c)
        {
            c.isDestroyed = true;
            anyDestroyed = true;
        }

        // Awake (the first time) and OnEnable (if enabled) for one component of an active object.
        internal static void Awaken(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Send(c, c.messages.Awake);
                if (c.isDestroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabled && !b.enableCalled)
            {
                b.enableCalled = true;
                if (!c.started) pendingStart.Add(c);
                Messages.Send(c, c.messages.OnEnable);
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Messages.Send(b, b.messages.OnDisable);
        }

        // An object became active in the hierarchy: Awake/OnEnable on it and its active children, parents first.
        internal static void ActivateTree(GameObject go)
        {
            if (go.isDestroyed || go.constructing || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.isDestroyed) Awaken(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
        }

        // An object became inactive in the hierarchy: its coroutines stop, OnDisable on it and its children that were active.
        internal static void DeactivateTree(GameObject go)
        {
            if (go.isDestroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.isDestroyed) continue;
                if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
                if (c is Behaviour b) Disable(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) delayedDestroys.Add((obj, scaledClock + t));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        private static void EndOfFrame()
        {
            for (int i = 0; i < delayedDestroys.Count; i++)
            {
                if (scaledClock >= delayedDestroys[i].due - 1e-9)
                {
                    if (!destroyQueue.Contains(delayedDestroys[i].obj)) destroyQueue.Add(delayedDestroys[i].obj);
                    delayedDestroys.RemoveAt(i--);
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            if (anyDestroyed)
            {
                anyDestroyed = false;
                gameObjects.RemoveAll(g => g.isDestroyed);
                components.RemoveAll(c => c.isDestroyed);
                fixedUpdaters.RemoveAll(c => c.isDestroyed);
                updaters.RemoveAll(c => c.isDestroyed);
                lateUpdaters.RemoveAll(c => c.isDestroyed);
                animators.RemoveAll(c => c.isDestroyed);
                colliders.RemoveAll(c => c.isDestroyed);
                bodies.RemoveAll(c => c.isDestroyed);
            }
            coroutines.RemoveAll(co => co.done);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                if (go.beingDestroyed) return;
                MarkBeingDestroyed(go);
                if (go.activeInHierarchy) DeactivateTree(go);
                SendOnDestroy(go);
                go.transform.LinkParent(null);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                // A Transform is passed over silently; Unity also keeps it, but it logs an error
                // that tells the caller to destroy the GameObject instead.
                if (c is Transform) return;
                if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
                if (c is Behaviour b) Disable(b);
                if (c.awoken) Messages.Send(c, c.messages.OnDestroy);
                c.gameObject.components.Remove(c);
                MarkDestroyed(c);
            }
            else obj.isDestroyed = true;
        }

        private static void MarkBeingDestroyed(GameObject go)
        {
            go.beingDestroyed = true;
            foreach (Transform child in go.transform.children) MarkBeingDestroyed(child.gameObject);
        }

        private static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (!c.isDestroyed && c.awoken) Messages.Send(c, c.messages.OnDestroy);
            foreach (Transform child in go.transform.children.ToArray()) SendOnDestroy(child.gameObject);
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
                MarkDestroyed(c);
            }
            go.isDestroyed = true;
        }

        // ---- coroutines ----

        internal static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == mb) co.done = true;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.lastStepFrame == FrameCount) continue;
                if (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (!Ready(co)) continue;
                Advance(co);
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (scaledClock < co.resumeScaled - 1e-7) return false;
            if (unscaledClock < co.resumeUnscaled - 1e-7) return false;
            switch (co.waitFor)
            {
                case Coroutine other: return other.done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return true;
            }
        }

        // Runs the routine to its next yield (a finished nested routine hands back to its caller at once).
        internal static void Advance(Coroutine co)
        {
            co.lastStepFrame = FrameCount;
            co.waitFor = null;
            co.resumeScaled = double.NegativeInfinity;
            co.resumeUnscaled = double.NegativeInfinity;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    // a routine that yielded this one goes on at once, as in Unity
                    foreach (Coroutine waiter in coroutines.ToArray())
                    {
                        if (waiter.waitFor != co || waiter.done) continue;
                        if (waiter.owner.isDestroyed || !waiter.owner.gameObject.activeInHierarchy) continue;
                        if (scaledClock < waiter.resumeScaled - 1e-7 || unscaledClock < waiter.resumeUnscaled - 1e-7) continue;
                        Advance(waiter);
                    }
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    ReportException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.resumeScaled = scaledClock + w.seconds;
                        return;
                    // This case must come before CustomYieldInstruction because
                    // WaitForSecondsRealtime derives from it. In this stub its keepWaiting is
                    // always false, unlike Unity, where keepWaiting itself counts the real time.
                    // If the order were swapped, the wait would end at the next frame.
                    case WaitForSecondsRealtime r:
                        co.resumeUnscaled = unscaledClock + r.waitTime;
                        return;
                    case CustomYieldInstruction custom:
                        co.waitFor = custom;
                        return;
                    case Coroutine other:
                        co.waitFor = other;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }

        // ---- errors ----

        internal static void ReportException(Exception e)
        {
            ExceptionCount++;
            string where = "";
            if (e.StackTrace != null)
            {
                string first = e.StackTrace.Split('\n')[0].Trim();
                if (first.Length > 0) where = " (" + first + ")";
            }
            // Only the first line of the stack trace is printed, while Unity's console keeps the
            // whole trace of a script's exception.
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + where);
        }
    }
}
