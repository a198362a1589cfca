// Part of the stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // A call wired in a prefab: target.method(arg), or with the event's own arguments when there is no arg.
    internal sealed class PersistentCall
    {
        public Object target;
        public MethodInfo method;
        public bool hasArg;
        public object arg;
        public void Invoke(object[] args)
        {
            if (target == null) return;
            Engine.Invoke(target, method, hasArg ? new[] { arg } : method.GetParameters().Length == 0 ? new object[0] : args);
        }
    }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistent = new List<PersistentCall>();
        protected List<Delegate> calls = new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        protected void Raise(object[] args)
        {
            foreach (var p in persistent.ToArray()) p.Invoke(args);
            foreach (var d in calls.ToArray())
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
        }
        // Instantiate's copy: the persistent calls re-bound, no runtime listeners (as Unity does).
        internal UnityEventBase CopyWith(Func<object, object> map)
        {
            var e = (UnityEventBase)MemberwiseClone();
            e.persistent = persistent.ConvertAll(p => new PersistentCall { target = (Object)map(p.target), method = p.method, hasArg = p.hasArg, arg = map(p.arg) });
            e.calls = new List<Delegate>();
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Only AddListener is given here. Unity's UnityEvent also has RemoveListener and
        /// RemoveAllListeners, so a listener added in this stub stays for the event's whole life.
        /// </summary>
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Raise(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Raise(new object[] { arg0 });
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise(new object[] { arg0, arg1 });
    }

    /// <summary>
    /// The stub stops at three arguments, while Unity also has UnityEvent&lt;T0, T1, T2, T3&gt;.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Raise(new object[] { arg0, arg1, arg2 });
    }
}
