// Stand-in for DOTween (DG.Tweening): the shortcut tweens the scripts call, moved by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// DOTween lets a tween be killed, paused, delayed or given another ease. Here a tween offers
    /// none of these: it always runs OutQuad over its full duration and stops early only when its
    /// target is destroyed.
    /// </summary>
    public class Tween
    {
        internal Component target;
        internal Func<Vector3> get;
        internal Action<Vector3> set;
        internal Vector3 start, end;
        internal int axis = -1; // -1 all, 0 x, 1 y
        internal bool snapping, started;
        internal float duration, elapsed;
        internal TweenCallback onComplete;

        // Returns true when finished (or its target is gone).
        internal bool Step(float dt)
        {
            if (target == null) return true;
            if (!started) { started = true; start = get(); }
            elapsed += dt;
            float t = duration <= 0 || elapsed >= duration - 1e-5f ? 1 : elapsed / duration;
            t = t * (2 - t); // DOTween's default ease, OutQuad
            var v = start + (end - start) * t;
            if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            var cur = get();
            if (axis == 0) cur.x = v.x; else if (axis == 1) cur.y = v.y; else cur = v;
            set(cur);
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween { }

    class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 end, int axis, float duration, bool snapping)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            var t = new Tweener { target = target, get = get, set = set, end = end, axis = axis, duration = duration, snapping = snapping };
            runner.tweens.Add(t);
            return t;
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
                if (t.Step(Time.deltaTime)) tweens.Remove(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenRunner.Add(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0, 0), 0, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenRunner.Add(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), 1, duration, snapping);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenRunner.Add(target, () => target.localScale, v => target.localScale = v, endValue, -1, duration, false);
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenRunner.Add(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, -1, duration, snapping);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenRunner.Add(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector3(endValue, 0, 0), 0, duration, snapping);
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenRunner.Add(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, -1, duration, snapping);
    }
}
