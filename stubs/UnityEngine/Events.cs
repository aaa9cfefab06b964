// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners run in the order added; an Invoke works on a snapshot, so listeners added or
    // removed while it runs take effect from the next Invoke, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> listeners;
        List<Delegate> Listeners => listeners ??= new List<Delegate>();

        protected void Add(Delegate call) { Listeners.Add(call); }
        protected void Remove(Delegate call) { Listeners.RemoveAll(d => d.Equals(call)); }

        protected Delegate[] Snapshot() => Listeners.ToArray();

        // Calls set in the inspector (prefab files): a public method of a target in the prefab, run before the
        // listeners added in code, with the call's own argument or the event's.
        List<PersistentCall> persistent;

        internal void AddPersistent(Object target, string method, string arg, Object objectArg)
        {
            (persistent ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, method = method, arg = arg, objectArg = objectArg });
        }

        internal static MethodInfo FindMethod(Type type, string name) =>
            Array.Find(type.GetMethods(), x => x.Name == name && x.GetParameters().Length <= 1);

        protected void InvokePersistent(params object[] args)
        {
            if (persistent == null) return;
            foreach (var p in persistent.ToArray())
            {
                if (p.target == null) continue;
                var m = FindMethod(p.target.GetType(), p.method);
                var ps = m.GetParameters();
                object a = ps.Length == 0 ? null : p.arg == null ? args[0]
                    : typeof(Object).IsAssignableFrom(ps[0].ParameterType) ? p.objectArg
                    : ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, p.arg)
                    : Convert.ChangeType(p.arg, ps[0].ParameterType, CultureInfo.InvariantCulture);
                m.Invoke(p.target, ps.Length == 0 ? null : new[] { a });
            }
        }
    }

    [Serializable]
    class PersistentCall
    {
        public Object target;
        public string method;
        public string arg;
        public Object objectArg;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(); foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
