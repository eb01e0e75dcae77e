// Stand-in for UnityEngine.Events: the UnityAction delegates and UnityEvent / UnityEvent<T0>.
// Runtime listeners (AddListener) are kept in order and are not copied by Instantiate, as in Unity.
// A scene's inspector wiring is stood in for by AddPersistentListener (not a Unity API; it plays the part of the
// inspector): a target object, a method name and an optional fixed argument, kept in a serialized list so that
// Instantiate copies it and points it at the clone. Invoke calls the persistent calls first, then the runtime ones.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            object[] args;
            switch (mode)
            {
                case PersistentListenerMode.Void: args = Array.Empty<object>(); break;
                case PersistentListenerMode.Object: args = new object[] { objectArgument }; break;
                case PersistentListenerMode.Int: args = new object[] { intArgument }; break;
                case PersistentListenerMode.Float: args = new object[] { floatArgument }; break;
                case PersistentListenerMode.String: args = new object[] { stringArgument }; break;
                case PersistentListenerMode.Bool: args = new object[] { boolArgument }; break;
                default: args = eventArgs; break;
            }
            MethodInfo method = Find(target.GetType(), methodName, args);
            // Throws when no matching method is found, whereas Unity skips a persistent call whose
            // method cannot be resolved.
            if (method == null)
                throw new MissingMethodException(target.GetType().Name, methodName);
            method.Invoke(target, args);
        }

        private static MethodInfo Find(Type type, string name, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length; i++)
                        if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) ok = false;
                    if (ok) return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        private void AddPersistent(PersistentCall call) => (m_PersistentCalls ??= new List<PersistentCall>()).Add(call);

        // The inspector's wiring: call target.methodName with the event's own argument (or with none).
        public void AddPersistentListener(Object target, string methodName) =>
            AddPersistent(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.EventDefined });
        // The inspector's wiring with a fixed argument.
        public void AddPersistentListener(Object target, string methodName, int argument) =>
            AddPersistent(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Int, intArgument = argument });
        public void AddPersistentListener(Object target, string methodName, float argument) =>
            AddPersistent(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Float, floatArgument = argument });
        public void AddPersistentListener(Object target, string methodName, string argument) =>
            AddPersistent(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.String, stringArgument = argument });
        public void AddPersistentListener(Object target, string methodName, bool argument) =>
            AddPersistent(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Bool, boolArgument = argument });
        public void AddPersistentListener(Object target, string methodName, Object argument) =>
            AddPersistent(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Object, objectArgument = argument });

        public int GetPersistentEventCount() => m_PersistentCalls?.Count ?? 0;

        protected void InvokePersistent(object[] eventArgs)
        {
            if (m_PersistentCalls == null) return;
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                // A method that takes no argument may listen to an event that has one.
                if (call.mode == PersistentListenerMode.EventDefined && eventArgs.Length > 0 && !HasParameters(call))
                    call.Invoke(Array.Empty<object>());
                else
                    call.Invoke(eventArgs);
            }
        }

        private static bool HasParameters(PersistentCall call)
        {
            if (call.target == null) return true;
            for (Type t = call.target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == call.methodName && m.GetParameters().Length == 1) return true;
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners;

        public void AddListener(UnityAction call) { if (call != null) (listeners ??= new List<UnityAction>()).Add(call); }
        /// <summary>
        /// Removes only the first matching registration; Unity's RemoveListener removes every
        /// registration of the same delegate.
        /// </summary>
        public void RemoveListener(UnityAction call) => listeners?.Remove(call);
        public void RemoveAllListeners() => listeners?.Clear();
        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
            if (listeners == null) return;
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners;

        public void AddListener(UnityAction<T0> call) { if (call != null) (listeners ??= new List<UnityAction<T0>>()).Add(call); }
        /// <summary>
        /// Removes only the first matching registration; Unity's RemoveListener removes every
        /// registration of the same delegate.
        /// </summary>
        public void RemoveListener(UnityAction<T0> call) => listeners?.Remove(call);
        public void RemoveAllListeners() => listeners?.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            if (listeners == null) return;
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}
