// Stand-in for DOTween: the shortcut methods (DOMove, DOFade, DOKill...) on the engine's components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vec3(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.y, v => target.position = With(target.position, 1, v), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vec3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, v => target.localPosition = With(target.localPosition, 0, v), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, v => target.localPosition = With(target.localPosition, 1, v), endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // The game rotates the fast way only.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is ignored here, unlike DOTween, where a mode such as LocalAxisAdd
            // or FastBeyond360 changes how the rotation is applied.
            return Rotate(target, false, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotate(target, true, endValue, duration);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return DOTween.Value(target, () => target.rotation, v => target.rotation = v, endValue, duration, Quaternion.SlerpUnclamped);
        }

        /// <summary>Adds the rotation bit by bit, so it combines with other tweens on the same transform.</summary>
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var done = 0f;
            var tween = new Tweener(target, duration);
            tween.Apply = e =>
            {
                var step = Quaternion.Euler(byValue * (e - done));
                done = e;
                target.rotation = mode == RotateMode.LocalAxisAdd ? target.rotation * step : step * target.rotation;
            };
            return DOTween.Add(tween);
        }

        /// <summary>Shakes the local position back and forth around its start, fading out, vibrato times.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            return Offset(target, duration, e => punch * ((float)Math.Sin(e * vibrato * Math.PI) * (1f - e)));
        }

        /// <summary>Moves the local position to vibrato points around its start, each nearer than the last, and back.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10)
        {
            // Unlike DOTween, whose shake picks random directions (randomness 90 by default),
            // every shake here follows the same points for the same vibrato and strength.
            vibrato = Math.Max(1, vibrato);
            return Offset(target, duration, e =>
            {
                var pos = e * vibrato;
                var i = Math.Min((int)pos, vibrato - 1);
                return ShakePoint(i, vibrato, strength) + (ShakePoint(i + 1, vibrato, strength) - ShakePoint(i, vibrato, strength)) * (pos - i);
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Value(target, () => target.color, v => target.color = v, endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, v => target.color = Alpha(target.color, v), endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, v => target.color = Alpha(target.color, v), endValue, duration);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return DOTween.Value(target, () => target.color, v => target.color = v, endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return Float(target, () => target.intensity, v => target.intensity = v, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }

        private static Tweener Float(object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return DOTween.Value(target, get, set, endValue, duration, Mathf.LerpUnclamped);
        }

        private static Tweener Vec3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            return DOTween.Value(target, get, set, endValue, duration, Vector3.LerpUnclamped);
        }

        private static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration)
        {
            var startEuler = Vector3.zero;
            var delta = endValue;
            var tween = new Tweener(target, duration);
            tween.Begin = () =>
            {
                startEuler = (local ? target.localRotation : target.rotation).eulerAngles;
                delta = new Vector3(Mathf.DeltaAngle(startEuler.x, endValue.x), Mathf.DeltaAngle(startEuler.y, endValue.y), Mathf.DeltaAngle(startEuler.z, endValue.z));
            };
            tween.Apply = e =>
            {
                var rotation = Quaternion.Euler(startEuler + delta * e);
                if (local)
                    target.localRotation = rotation;
                else
                    target.rotation = rotation;
            };
            return DOTween.Add(tween);
        }

        // Tweens the local position by an offset from where it was when the tween started (linear time).
        private static Tweener Offset(Transform target, float duration, Func<float, Vector3> offset)
        {
            var start = Vector3.zero;
            var tween = new Tweener(target, duration);
            tween.EaseType = Ease.Linear;
            tween.Begin = () => start = target.localPosition;
            tween.Apply = e => target.localPosition = start + offset(e);
            return DOTween.Add(tween);
        }

        // Point i of a shake: 0 and the last are the start; the others lie around it on a fixed spiral.
        private static Vector3 ShakePoint(int i, int count, float strength)
        {
            if (i <= 0 || i >= count)
                return Vector3.zero;
            var angle = i * 2.39996f;
            var z = 1f - 2f * ((i * 0.618034f) % 1f);
            var r = (float)Math.Sqrt(1f - z * z);
            return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z) * (strength * (1f - (float)i / count));
        }

        private static Vector3 With(Vector3 v, int axis, float value)
        {
            return axis == 0 ? new Vector3(value, v.y, v.z) : new Vector3(v.x, value, v.z);
        }

        private static Color Alpha(Color c, float a)
        {
            c.a = a;
            return c;
        }
    }
}
