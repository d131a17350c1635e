// Stand-in for DOTween: tweens advanced each frame by the engine stand-in's loop (Host.AfterLateUpdate).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        // Counts DOTween updates; a tween is first advanced by the update after the one it was made in.
        private static int _frame;
        private static bool _hooked;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Value(null, () => getter(), v => setter(v), endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Value(null, () => getter(), v => setter(v), endValue, duration, Color.LerpUnclamped);
        }

        /// <summary>Kills the tweens whose id or target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId)
        {
            var count = 0;
            if (targetOrId == null)
                return 0;
            foreach (var t in _tweens.ToArray())
            {
                if (t.Active && (Equals(t.Id, targetOrId) || ReferenceEquals(t.Target, targetOrId)))
                {
                    t.Kill();
                    count++;
                }
            }
            return count;
        }

        private static void KillAll()
        {
            foreach (var t in _tweens)
                t.Kill();
            _tweens.Clear();
        }

        internal static Tweener Value<T>(object target, Func<T> get, Action<T> set, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default;
            T to = endValue;
            var tween = new Tweener(target, duration);
            tween.Begin = () =>
            {
                if (!tween.IsFrom)
                    from = get();
            };
            tween.MakeFrom = () =>
            {
                to = get();
                from = endValue;
                set(endValue);
            };
            tween.Apply = e => set(lerp(from, to, e));
            return Add(tween);
        }

        internal static Tweener Add(Tweener tween)
        {
            if (!_hooked)
            {
                // Tweens advance here only once LateUpdate is over, whereas DOTween advances
                // tweens of its default update type during Update.
                Host.AfterLateUpdate += Update;
                // Every tween is killed when a scene unloads, which DOTween does not do on its
                // own: there a tween lives on until it is killed, completes or loses its target.
                Host.SceneUnloading += () => KillAll();
                _hooked = true;
            }
            tween.CreatedFrame = _frame;
            _tweens.Add(tween);
            return tween;
        }

        [RuntimeInitializeOnLoadMethod]
        private static void ResetTweens()
        {
            KillAll();
        }

        private static void Update()
        {
            foreach (var t in _tweens.ToArray())
            {
                if (t.Active && t.CreatedFrame != _frame)
                {
                    // As DOTween's safe mode: a tween whose getter or setter fails is killed with a
                    // warning, and the others go on.
                    try
                    {
                        t.Advance(Time.deltaTime);
                    }
                    catch (Exception e)
                    {
                        t.Active = false;
                        Debug.LogWarning("tween killed: " + e.GetType().Name + ": " + e.Message);
                    }
                }
            }
            _tweens.RemoveAll(t => !t.Active);
            _frame++;
        }
    }

    public class Tween
    {
        private const float Epsilon = 1e-4f;

        internal object Target;
        internal object Id;
        internal float Duration;
        internal float Delay;
        internal Ease EaseType = Ease.OutQuad;
        internal int Loops = 1;
        internal LoopType LoopKind;
        internal bool IsFrom;
        internal int CreatedFrame;
        internal TweenCallback OnUpdateCallback;
        internal TweenCallback OnCompleteCallback;
        // Begin takes the start values (when the delay is over); Apply writes the eased progress.
        internal Action Begin;
        internal Action<float> Apply;
        internal Action MakeFrom;
        private float _time;
        private bool _started;

        internal Tween(object target, float duration)
        {
            Target = target;
            Duration = duration;
        }

        /// <summary>False once killed or completed.</summary>
        internal bool Active { get; set; } = true;

        public void Kill(bool complete = false)
        {
            if (!Active)
                return;
            if (complete)
            {
                Loops = Loops < 0 ? 1 : Loops;
                _time = float.MaxValue / 2;
                Step();
            }
            Active = false;
        }

        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitForTween(this);
        }

        internal void Advance(float deltaTime)
        {
            if (Target is UnityEngine.Object obj && obj == null)
            {
                Active = false;
                return;
            }
            _time += deltaTime;
            if (_time >= Delay - Epsilon)
                Step();
        }

        private void Step()
        {
            if (!_started)
            {
                _started = true;
                Begin?.Invoke();
            }
            var time = Math.Max(0f, _time - Delay);
            var done = Loops >= 0 && time >= Duration * Loops - Epsilon;
            float progress;
            if (done)
            {
                progress = LoopKind == LoopType.Yoyo && Loops % 2 == 0 ? 0f : 1f;
            }
            else
            {
                var cycles = Duration > 0 ? time / Duration : 0f;
                var cycle = (int)cycles;
                progress = cycles - cycle;
                if (LoopKind == LoopType.Yoyo && cycle % 2 == 1)
                    progress = 1f - progress;
            }
            Apply?.Invoke(EaseFunctions.Evaluate(EaseType, progress));
            OnUpdateCallback?.Invoke();
            if (done && Active)
            {
                Active = false;
                OnCompleteCallback?.Invoke();
            }
        }

        private sealed class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween _tween;

            public WaitForTween(Tween tween)
            {
                _tween = tween;
            }

            public override bool keepWaiting => _tween.Active;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.Loops = loops == 0 ? 1 : loops;
            t.LoopKind = loopType;
            return t;
        }

        /// <summary>Puts the target at the given value now and tweens it back to where it was.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.IsFrom && t.MakeFrom != null)
            {
                t.IsFrom = true;
                t.MakeFrom();
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.Id = id;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnUpdateCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }
    }
}
