// Stand-in for DOTween (DG.Tweening): tweens stepped each frame by a hidden driver, callbacks at the end.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1,
        InCubic = 8,
        OutCubic = 9,
        InQuart = 11,
        OutQuart = 12,
        InCirc = 20
    }

    public enum LoopType
    {
        Yoyo = 1
    }

    /// <summary>
    /// A running tween. It starts on the first frame after it is made (taking its start value then),
    /// moves with Time.deltaTime, and at the end sets the final value and calls OnComplete. A tween
    /// whose target was destroyed is dropped without callbacks.
    /// </summary>
    public abstract class Tween
    {
        static readonly List<Tween> live = new List<Tween>();
        static Driver driver;

        internal Object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal bool paused;
        internal bool killed;
        readonly Func<Action<float>> setup;
        Action<float> apply;

        internal Tween(Object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            live.Add(this);
            if (driver == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<Driver>();
            }
        }

        void Advance(float dt)
        {
            apply = apply ?? setup();
            elapsed += dt;
            if (duration <= 0f || (loops >= 0 && elapsed >= duration * loops))
            {
                Finish();
                return;
            }
            int loop = (int)(elapsed / duration);
            float p = (elapsed - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            apply(Evaluate(ease, p));
        }

        void Finish()
        {
            apply = apply ?? setup();
            bool backAtStart = loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0;
            apply(backAtStart ? 0f : 1f);
            killed = true;
            if (onComplete != null) onComplete();
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                default: return 1f - (1f - t) * (1f - t); // no ease set: out-quadratic
            }
        }

        internal static void StepAll(float dt)
        {
            foreach (Tween t in live.ToArray())
            {
                if (t.killed || t.paused) continue;
                if (t.target == null)
                {
                    t.killed = true;
                    continue;
                }
                t.Advance(dt);
            }
            live.RemoveAll(t => t.killed);
        }

        internal static int ForTarget(Object target, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween t in live.ToArray())
            {
                if (!t.killed && ReferenceEquals(t.target, target))
                {
                    action(t);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Internal here, so callers reach it only through DOKill; DOTween itself also gives
        /// callers a public Kill extension on the tween.
        /// </summary>
        internal void Kill(bool complete)
        {
            if (complete) Finish();
            killed = true;
        }

        sealed class Driver : MonoBehaviour
        {
            void Update()
            {
                StepAll(Time.deltaTime);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Object target, float duration, Func<Action<float>> setup)
            : base(target, duration, setup)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
