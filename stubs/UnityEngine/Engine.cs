// Part of the stand-in for the Unity engine: the frame loop, life cycle, coroutines, Invoke, Time (stand-in extra: Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Driven by the host or a test, one call a frame.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<InvokeCall> invokes = new List<InvokeCall>();
        internal static List<Object> pendingDestroy = new List<Object>();
        static List<KeyValuePair<double, Object>> laterDestroy = new List<KeyValuePair<double, Object>>();
        internal static int frame;

        internal sealed class InvokeCall { public MonoBehaviour owner; public string method; public double at; }

        public static void Frame()
        {
            frame++;
            Time.frameCount = frame;
            Time.time = (float)(frame * (double)Time.deltaTime);
            SceneManager.ApplyPending();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && Alive(mb)) { mb.started = true; var r = Call(mb, "Start"); if (r is IEnumerator e) mb.StartCoroutine(e); }
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Alive(mb)) Call(mb, "Update");
            foreach (var co in coroutines.ToArray())
                if (!co.done && Ready(co)) Step(co);
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Now < i.at - 1e-6) continue;
                invokes.Remove(i);
                if (i.owner == null) continue;
                var m = Method(i.owner.GetType(), i.method);
                // An Invoke whose method is not found is dropped silently here, while Unity logs
                // an error that the method couldn't be called.
                if (m != null) Call(i.owner, m);
            }
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Alive(mb)) Call(mb, "LateUpdate");
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.wait is WaitForEndOfFrame) Step(co);
            foreach (var d in laterDestroy.ToArray())
                if (Now >= d.Key - 1e-6) { laterDestroy.Remove(d); pendingDestroy.Add(d.Value); }
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        // Runs frames (sleeping a little so background downloads finish) until done() or maxFrames.
        public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++) { Frame(); Thread.Sleep(2); }
            return done();
        }

        // Destroys every object and clears scenes (and their registrations), coroutines, Invokes, loaded prefabs and Input.
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.rt.parentT == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); laterDestroy.Clear();
            Prefabs.cache.Clear();
            Input.Reset();
            Application.quitRequested = false; Application.lastOpenedURL = null; Debug.logger.logEnabled = true;
            SceneManager.Reset();
            frame = 0; Time.frameCount = 0; Time.time = 0;
        }

        static double Now => frame * (double)Time.deltaTime;
        static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;

        #region life cycle
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // A method by name declared on the type or a base class (public or not), the one with fewest parameters.
        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue(type, out var d)) methods[type] = d = new Dictionary<string, MethodInfo>();
            if (d.TryGetValue(name, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return d[name] = m;
        }

        // Calls through reflection, throwing the method's own exception.
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); return null; }
        }

        // A life-cycle message: errors are logged, as Unity does.
        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            return m == null ? null : Call(mb, m);
        }
        static object Call(MonoBehaviour mb, MethodInfo m)
        {
            try { return Invoke(mb, m, m.GetParameters().Length == 0 ? new object[0] : new object[m.GetParameters().Length]); }
            catch (Exception ex) { Debug.LogException(ex); return null; }
        }

        internal static void Added(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (mb.go.activeInHierarchy) Wake(mb);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable");
        }

        // go's activeInHierarchy changed: wake/enable or disable its subtree.
        internal static void ActiveChanged(GameObject go, bool now)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (now) Wake(mb);
                    else
                    {
                        StopCoroutines(mb, x => true);
                        if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                    }
                }
            foreach (var t in go.rt.children.ToArray())
                if (t.go.active) ActiveChanged(t.go, now);
        }

        internal static void DestroyLater(Object o, float t) => laterDestroy.Add(new KeyValuePair<double, Object>(Now + t, o));

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                foreach (var t in go.rt.children.ToArray()) DestroyNow(t.go);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c, active);
                go.rt.parentT?.children.Remove(go.rt);
                go.destroyed = go.rt.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component.");
            else if (o is Component c) { DestroyComponent(c, c.go.activeInHierarchy); c.go.components.Remove(c); }
            else o.destroyed = true;
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.owner == mb);
                if (active && mb.enabled && mb.awoken) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }
        #endregion

        #region coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == (object)owner && which(co)) { co.done = true; coroutines.Remove(co); }
        }

        static bool Ready(Coroutine co)
        {
            if (frame <= co.waitFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds w: return Now >= co.until - 1e-6;
                case WaitForEndOfFrame _: return false;
                case Coroutine c: return c.done;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator e && !(cur is CustomYieldInstruction)) { co.stack.Push(e); continue; }
                co.wait = cur;
                co.waitFrame = frame;
                if (cur is WaitForSeconds w) co.until = Now + w.seconds;
                if (cur is WaitForEndOfFrame) co.waitFrame = frame - 1;
                return;
            }
        }

        // Coroutines waiting on this one resume at once.
        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var w in coroutines.ToArray())
                if (w.wait == co && !w.done) Step(w);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            invokes.Add(new InvokeCall { owner = owner, method = method, at = Now + Math.Max(time, 0) });
        #endregion
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 0.02 seconds here, so Time.time after 50 frames is 1.0; in
        /// Unity deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone starts true here, so a yielded operation lets its coroutine go on the next frame
        /// unless something sets it false; in Unity it turns true only once the operation
        /// completes.
        /// </summary>
        public bool isDone { get; internal set; } = true;
    }
}
