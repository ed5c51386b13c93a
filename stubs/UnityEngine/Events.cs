// Stand-in for the Unity engine's events (UnityEngine.Events): runtime listeners, and persistent
// calls as a scene holds them (a target, a method name and an optional fixed argument).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string method;
            public object[] argument;
        }

        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>A call wired in the scene; without an argument the method gets the event's own.</summary>
        public void AddPersistentListener(Object target, string method) =>
            persistentCalls.Add(new PersistentCall { target = target, method = method });

        /// <summary>
        /// Finds the first public instance method with this name and argument count and does not
        /// check parameter types, unlike Unity, which matches the argument types as well.
        /// </summary>
        public void AddPersistentListener(Object target, string method, object argument) =>
            persistentCalls.Add(new PersistentCall { target = target, method = method, argument = new[] { argument } });

        public void RemoveAllListeners() => listeners.Clear();

        protected void InvokeAll(params object[] args)
        {
            foreach (var call in persistentCalls.ToList())
            {
                if (!call.target) continue;
                var values = call.argument ?? args;
                var method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == call.method && m.GetParameters().Length == values.Length);
                if (method == null) Debug.LogError($"Missing method {call.target.GetType().Name}.{call.method}");
                else method.Invoke(call.target, values);
            }
            foreach (var listener in listeners.ToList()) listener.DynamicInvoke(args);
        }

        internal UnityEventBase CloneWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistentCalls = persistentCalls.Select(c => new PersistentCall
            {
                target = (Object)remap(c.target),
                method = c.method,
                argument = c.argument?.Select(remap).ToArray()
            }).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
}
