// Stand-in for Unity's message dispatch: the methods a component type declares for the engine's messages (public or
// private, found up its base types), looked up once per type, and the call that reports a script's exception and goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
        public MethodInfo OnTriggerEnter, OnTriggerStay, OnTriggerExit, OnCollisionEnter, OnCollisionStay, OnCollisionExit;

        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        private static readonly object[] noArgs = new object[0];

        internal static Messages For(Type type)
        {
            if (cache.TryGetValue(type, out Messages m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake", null),
                OnEnable = Find(type, "OnEnable", null),
                Start = Find(type, "Start", null),
                Update = Find(type, "Update", null),
                FixedUpdate = Find(type, "FixedUpdate", null),
                LateUpdate = Find(type, "LateUpdate", null),
                OnDisable = Find(type, "OnDisable", null),
                OnDestroy = Find(type, "OnDestroy", null),
                OnTriggerEnter = Find(type, "OnTriggerEnter", typeof(Collider)),
                OnTriggerStay = Find(type, "OnTriggerStay", typeof(Collider)),
                OnTriggerExit = Find(type, "OnTriggerExit", typeof(Collider)),
                OnCollisionEnter = Find(type, "OnCollisionEnter", typeof(Collision)),
                OnCollisionStay = Find(type, "OnCollisionStay", typeof(Collision)),
                OnCollisionExit = Find(type, "OnCollisionExit", typeof(Collision)),
            };
            cache[type] = m;
            return m;
        }

        // argType null: a method with no parameter; else one taking that argument (or, for physics, none).
        private static MethodInfo Find(Type type, string name, Type argType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo noParam = null;
                foreach (MethodInfo mi in t.GetMethods(flags))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    if (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)) return mi;
                    if (ps.Length == 0) noParam = mi;
                }
                if (noParam != null) return noParam;
            }
            return null;
        }

        // Calls a message; an exception in the script is reported (as Unity logs it) and the frame goes on.
        internal static void Send(Component target, MethodInfo method, object arg = null)
        {
            if (method == null) return;
            object[] args = method.GetParameters().Length == 0 ? noArgs : new[] { arg };
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Engine.ReportException(e.InnerException ?? e);
            }
        }
    }
}
