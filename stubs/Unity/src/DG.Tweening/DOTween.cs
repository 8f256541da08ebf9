// Stands in for the DOTween package: a tween shows no motion; when its delay and duration have passed on the stand-in's clock it jumps to its end value and calls its callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutCubic,
        InOutCubic,
        OutBounce,
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
    }

    public class Tween
    {
        internal float duration;
        internal float delay;
        internal float startedAt = -1f;
        internal Action setEnd;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool completed;

        internal Tween(float duration, Action setEnd)
        {
            this.duration = duration;
            this.setEnd = setEnd;
            DOTween.Run(this);
        }

        /// <summary>
        /// A tween stays active until it completes or is killed.
        /// </summary>
        public bool IsActive() => !killed && !completed;

        /// <summary>
        /// Jumps to the end now: the end value is set, then OnUpdate and OnComplete are called.
        /// </summary>
        public virtual void Complete()
        {
            if (!IsActive()) return;
            completed = true;
            setEnd?.Invoke();
            onUpdate?.Invoke();
            onComplete?.Invoke();
        }

        /// <summary>
        /// Stops the tween where it is, with no callback; with complete, it completes first.
        /// </summary>
        public void Kill(bool complete = false)
        {
            if (complete)
                Complete();
            killed = true;
        }

        public CustomYieldInstruction WaitForCompletion() => new WaitWhile(IsActive);
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration, Action setEnd) : base(duration, setEnd)
        {
        }
    }

    /// <summary>
    /// Appended tweens run one after the other, a joined one alongside the last appended; they
    /// complete with the sequence, in the order they were added.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private float lastStart;

        internal Sequence() : base(0f, null)
        {
        }

        public Sequence Append(Tween t)
        {
            lastStart = duration;
            return Join(t);
        }

        public Sequence Join(Tween t)
        {
            DOTween.running.Remove(t);
            children.Add(t);
            duration = Math.Max(duration, lastStart + t.delay + t.duration);
            return this;
        }

        public override void Complete()
        {
            if (!IsActive()) return;
            foreach (Tween child in children)
                child.Complete();
            base.Complete();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(duration, () => setter(endValue));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new Tweener(duration, () => setter(endValue));
        }

        public static Sequence Sequence() => new Sequence();

        internal static void Run(Tween tween)
        {
            FrameHook.Add(Step);
            running.Add(tween);
        }

        /// <summary>
        /// Moves the tweens on once a frame: a tween's time starts on the first frame after it was
        /// made.
        /// </summary>
        private static void Step()
        {
            foreach (Tween tween in running.ToArray())
            {
                if (tween.startedAt < 0f)
                    tween.startedAt = Time.time;
                if (tween.IsActive() && Time.time >= tween.startedAt + tween.delay + tween.duration)
                    tween.Complete();
                if (!tween.IsActive())
                    running.Remove(tween);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// Tweens play from the moment they are made; Play leaves them so.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, () => target.position = endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, () => target.localPosition = endValue);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, () => target.localPosition = new Vector3(endValue, target.localPosition.y, target.localPosition.z));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () => target.localScale = endValue);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(duration, () => target.eulerAngles = endValue);
        }

        /// <summary>
        /// A shake ends where it started.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return new Tweener(duration, null);
        }

        /// <summary>
        /// A punch ends at the scale it started from.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new Tweener(duration, null);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new Tweener(duration, () => target.color = new Color(target.color.r, target.color.g, target.color.b, endValue));
        }
    }
}
