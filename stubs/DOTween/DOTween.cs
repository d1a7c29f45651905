// Stand-in for DOTween: linear tweens advanced by the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal static readonly List<Tween> all = new List<Tween>();
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal Action<float> apply;


        internal static void StepAll(float dt)
        {
            foreach (var t in all.ToArray())
            {
                if (!all.Contains(t)) continue;
                if (t.target == null) { all.Remove(t); continue; }
                t.elapsed += dt;
                bool finished = t.loops >= 0 && t.elapsed >= t.duration * Math.Max(t.loops, 1);
                float p;
                if (finished)
                    p = t.loopType == LoopType.Yoyo && Math.Max(t.loops, 1) % 2 == 0 ? 0 : 1;
                else if (t.duration <= 0) p = 1;
                else
                {
                    int cycle = (int)(t.elapsed / t.duration);
                    float frac = t.elapsed / t.duration - cycle;
                    p = t.loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - frac : frac;
                }
                t.apply(p);
                if (finished) { all.Remove(t); t.onComplete?.Invoke(); }
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.apply = apply;
            all.Add(this);
        }
    }

    public static class TweenExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops; t.loopType = loopType;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
        public static void Rewind(this Tween t) { t.elapsed = 0; t.apply(0); Tween.all.Remove(t); }
        public static void Kill(this Tween t) => Tween.all.Remove(t);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = target.color.a;
            return new Tweener(target, duration, p => { var c = target.color; c.a = from + (endValue - from) * p; target.color = c; });
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localScale;
            return new Tweener(target, duration, p => target.localScale = Vector3.Lerp(from, endValue, p));
        }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var from = target.localPosition;
            return new Tweener(target, duration, p => target.localPosition = Snap(Vector3.Lerp(from, endValue, p), snapping));
        }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = target.localPosition.x;
            return new Tweener(target, duration, p =>
            {
                var v = target.localPosition;
                v.x = from + (endValue - from) * p;
                target.localPosition = Snap(v, snapping);
            });
        }
        static Vector3 Snap(Vector3 v, bool on) => on ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
    }
}
