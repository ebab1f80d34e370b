// Stand-in of DOTween (DG.Tweening): the shortcuts and chain settings the scripts call. A tween
// takes its start value after its delay, eases, loops (Restart, Yoyo, -1 for ever), calls OnStart
// and OnComplete, advances in the engine's frame and dies with its target. Blendable tweens add
// only their own change, so several stack.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad, OutBack, InBack, OutBounce, InOutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, LocalAxisAdd }

    public class Tween
    {
        internal Component target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 startValue, endValue;
        internal bool relative, started, killed;
        internal float duration, delay, elapsed, applied;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete;

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started)
            {
                started = true;
                startValue = getter();
                onStart?.Invoke();
            }
            float time = elapsed - delay;
            bool finished = duration <= 0 || (loops >= 0 && time >= duration * loops);
            int loop = finished ? Math.Max(loops, 1) - 1 : (int)(time / duration);
            float fraction = finished ? 1 : (time - loop * duration) / duration;
            float eased = loopType == LoopType.Yoyo && loop % 2 == 1 ? Evaluate(1 - fraction) : Evaluate(fraction);
            if (relative)
            {
                setter(getter() + endValue * (eased - applied));
                applied = eased;
            }
            else
            {
                setter(Vector3.Lerp(startValue, endValue, eased));
            }
            if (finished)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }

        float Evaluate(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                default: return -t * (t - 2);
            }
        }

        static float Bounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public class Tweener : Tween { }
    public class Sequence : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => new Sequence();
        public static bool IsTweening(object target) => tweens.Any(t => !t.killed && ReferenceEquals(t.target, target));

        internal static Tweener To(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool relative = false)
        {
            var t = new Tweener { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration, relative = relative };
            tweens.Add(t);
            return t;
        }

        internal static Tweener To(Component target, Func<float> getter, Action<float> setter, float endValue, float duration) =>
            To(target, () => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);

        internal static int Kill(Component target)
        {
            int count = 0;
            foreach (Tween t in tweens.Where(t => !t.killed && ReferenceEquals(t.target, target))) { t.killed = true; count++; }
            return count;
        }

        internal static void Tick(float dt)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.target == null) t.killed = true;
                if (!t.killed) t.Advance(dt);
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear() => tweens.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 to, float d) => DOTween.To(t, () => t.localScale, v => t.localScale = v, to, d);
        public static Tweener DOScaleY(this Transform t, float to, float d) => DOTween.To(t, () => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), to, d);
        public static Tweener DOMove(this Transform t, Vector3 to, float d) => DOTween.To(t, () => t.position, v => t.position = v, to, d);
        public static Tweener DOMoveY(this Transform t, float to, float d) => DOTween.To(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), to, d);
        public static Tweener DOLocalMoveX(this Transform t, float to, float d) => DOTween.To(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), to, d);
        public static Tweener DOBlendableMoveBy(this Transform t, Vector3 by, float d) => DOTween.To(t, () => t.position, v => t.position = v, by, d, true);
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 by, float d) => DOTween.To(t, () => t.localPosition, v => t.localPosition = v, by, d, true);
        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 by, float d) => DOTween.To(t, () => t.localScale, v => t.localScale = v, by, d, true);
        /// <summary>
        /// The mode is ignored and the euler angles are interpolated as plain numbers, whereas
        /// DOTween's Fast mode turns the shortest way. Going from 350 to 10, this stub turns back
        /// through 180.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 to, float d, RotateMode mode = RotateMode.Fast) => DOTween.To(t, () => t.eulerAngles, v => t.eulerAngles = v, to, d);
        public static Tweener DOLocalRotate(this Transform t, Vector3 to, float d, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(t, () => t.localEuler, v => t.localEuler = v, to, d, mode == RotateMode.LocalAxisAdd);
        public static Tweener DOBlendableLocalRotateBy(this Transform t, Vector3 by, float d, RotateMode mode = RotateMode.Fast) => DOTween.To(t, () => t.localEuler, v => t.localEuler = v, by, d, true);
        /// <summary>
        /// Snapping is ignored in this stub and its X and Y forms, whereas DOTween rounds the
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 to, float d, bool snapping = false) => DOTween.To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, to, d);
        public static Tweener DOAnchorPosX(this RectTransform t, float to, float d, bool snapping = false) => DOTween.To(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), to, d);
        public static Tweener DOAnchorPosY(this RectTransform t, float to, float d, bool snapping = false) => DOTween.To(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), to, d);
        public static Tweener DOFillAmount(this Image image, float to, float d) => DOTween.To(image, () => image.fillAmount, f => image.fillAmount = f, to, d);
        public static Tweener DOFade(this Graphic g, float to, float d) => DOTween.To(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), to, d);
        public static Tweener DOFade(this SpriteRenderer r, float to, float d) => DOTween.To(r, () => r.color.a, a => r.color = new Color(r.color.r, r.color.g, r.color.b, a), to, d);
        public static int DOKill(this Component target) => DOTween.Kill(target);
    }
}
