// Stand-in for UnityEngine's Animator, AnimatorStateInfo, AnimatorClipInfo, AnimationClip, AnimationEvent and
// AnimatorUpdateMode. Nothing is drawn: the Animator remembers the state it plays and that state's time. A scene gives
// states with AddState (not a Unity API; it stands in for the controller and its clips): a length, optionally a clip name
// and looping, and animation events. The first state added is the default state, entered whenever the Animator is
// enabled on an active object (as Unity resets an Animator on activation). As the state's time passes an event's time,
// the event's function is called on the object's scripts. A state with no AddState entry plays forever with no events.
// Play(name) does not restart the state already playing (as in Unity); Play(name, layer, normalizedTime) always sets it.
// Time runs on game time, or on unscaled time with updateMode = AnimatorUpdateMode.UnscaledTime. A state's clip may also
// show a child while it plays (ShowWhilePlaying, as a clip's IsActive curve would): the child is shown as the state starts
// and hidden when it ends or another state plays.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        Fixed = 1,
        UnscaledTime = 2,
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        public AnimationClip() { }

        public AnimationClip(string name) { this.name = name; }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip) { m_Clip = clip; }

        public AnimationClip clip => m_Clip;
        public float weight => 1f;
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly float m_Length;
        private readonly float m_Time;

        internal AnimatorStateInfo(string name, float length, float time)
        {
            m_Name = name;
            m_Length = length;
            m_Time = time;
        }

        public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        public float length => m_Length;
        public float normalizedTime => m_Length > 0f ? m_Time / m_Length : 0f;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        private class State
        {
            public string name;
            public string clipName;
            public float length;
            public bool loop;
            public AnimationEvent[] events;
            public string shows;
        }

        [SerializeField] private List<State> m_States = new List<State>();
        [SerializeField] private AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;
        private float m_Speed = 1f;
        private const double Eps = 1e-5;
        private string current;
        private double time;
        private bool fresh; // events at the state's start time are still due
        private AnimationClip currentClip;

        public float speed
        {
            get => m_Speed;
            set => m_Speed = value;
        }

        public AnimatorUpdateMode updateMode
        {
            get => m_UpdateMode;
            set => m_UpdateMode = value;
        }

        /// <summary>Gives the controller a state (not a Unity API): its length in seconds and its animation events.</summary>
        public void AddState(string state, float length, params AnimationEvent[] events) => AddState(state, state, length, false, events);

        /// <summary>A state whose clip has another name (GetCurrentAnimatorClipInfo reports it), and whether it loops.</summary>
        public void AddState(string state, string clip, float length, bool loop, params AnimationEvent[] events)
        {
            m_States.RemoveAll(s => s.name == state);
            m_States.Add(new State { name = state, clipName = clip ?? state, length = length, loop = loop, events = events ?? new AnimationEvent[0] });
            if (m_States.Count == 1 && current == null && enableCalled) Enter(state, 0f);
        }

        /// <summary>The state's clip shows that child (a path below this object) while it plays (not a Unity API).</summary>
        public void ShowWhilePlaying(string state, string child) => Find(state).shows = child;

        private void Show(State s, bool on)
        {
            if (s?.shows != null) transform.Find(s.shows)?.gameObject.SetActive(on);
        }

        private State Find(string state)
        {
            foreach (State s in m_States)
                if (s.name == state) return s;
            return null;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!isActiveAndEnabled) return;
            bool same = current == stateName;
            if (same && float.IsNegativeInfinity(normalizedTime)) return;
            Enter(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        private void Enter(string stateName, float normalizedTime)
        {
            if (current != null) Show(Find(current), false);
            current = stateName;
            State s = Find(stateName);
            Show(s, true);
            time = s != null ? normalizedTime * s.length : 0f;
            fresh = true;
            currentClip = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = current == null ? null : Find(current);
            return new AnimatorStateInfo(current, s?.length ?? 0f, (float)time);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (current == null) return new AnimatorClipInfo[0];
            if (currentClip == null) currentClip = new AnimationClip(Find(current)?.clipName ?? current);
            return new[] { new AnimatorClipInfo(currentClip) };
        }

        private void OnEnable()
        {
            if (current == null && m_States.Count > 0) Enter(m_States[0].name, 0f);
        }

        private void OnDisable()
        {
            current = null;
            time = 0f;
        }

        // Called by the Engine once a frame, after coroutines.
        internal void Tick(float scaledDelta, float unscaledDelta)
        {
            if (current == null) return;
            State s = Find(current);
            float dt = (m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDelta : scaledDelta) * m_Speed;
            if (s == null)
            {
                time += dt;
                return;
            }
            double from = time;
            double to = time + dt;
            bool includeStart = fresh;
            fresh = false;
            time = to;
            if (!s.loop && from < s.length && to >= s.length) Show(s, false);
            if (s.events.Length == 0 || (dt <= 0f && !includeStart)) return;
            string playing = current;

            if (s.loop && s.length > 0f)
            {
                // each pass over the clip (a few at most per frame)
                int firstLap = (int)Math.Floor(from / s.length);
                for (int lap = firstLap; lap <= firstLap + 8 && lap * s.length <= to; lap++)
                {
                    double offset = (double)lap * s.length;
                    foreach (AnimationEvent e in s.events)
                    {
                        double at = offset + e.time;
                        if (Due(at, from, to, includeStart))
                        {
                            Fire(e, s);
                            if (current != playing || !isActiveAndEnabled) return;
                        }
                    }
                }
                return;
            }
            foreach (AnimationEvent e in s.events)
            {
                if (Due(e.time, from, to, includeStart))
                {
                    Fire(e, s);
                    if (current != playing || !isActiveAndEnabled) return;
                }
            }
        }

        // The frame's span of the clip: (from, to], or [from, to] on the state's first frame (with a little float slack).
        private static bool Due(double at, double from, double to, bool includeStart) =>
            (includeStart ? at >= from - Eps : at > from + Eps) && at <= to + Eps;

        // Calls the event's function on every script of this object that has it (with no parameter or the event's one).
        private void Fire(AnimationEvent e, State s)
        {
            bool received = false;
            foreach (Component c in gameObject.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.isDestroyed) continue;
                MethodInfo m = EventMethod(c.GetType(), e.functionName, out object arg, e);
                if (m == null) continue;
                received = true;
                try
                {
                    m.Invoke(c, m.GetParameters().Length == 0 ? new object[0] : new[] { arg });
                }
                catch (TargetInvocationException ex)
                {
                    Engine.ReportException(ex.InnerException ?? ex);
                }
            }
            if (!received)
                Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' on animation '" + s.clipName + "' has no receiver!");
        }

        private static MethodInfo EventMethod(Type type, string functionName, out object arg, AnimationEvent e)
        {
            arg = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != functionName || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length != 1) continue;
                    Type p = ps[0].ParameterType;
                    if (p == typeof(string)) arg = e.stringParameter;
                    else if (p == typeof(int)) arg = e.intParameter;
                    else if (p == typeof(float)) arg = e.floatParameter;
                    else if (p == typeof(AnimationEvent)) arg = e;
                    else if (typeof(Object).IsAssignableFrom(p)) arg = e.objectReferenceParameter;
                    else continue;
                    return m;
                }
            }
            return null;
        }
    }
}
