// Stand-in for the DOTween add-on (DG.Tweening): tweens that move a value from the one it has when
// the tween is made to an end value, a step each frame after the Updates, with ease, loops,
// OnComplete and DORewind, for the shortcuts that the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens live in one list that Engine.Step advances; DOTween's delays, pausing and relative or
    /// speed-based modes are absent, and the notes below mark where calls act otherwise than in
    /// DOTween.
    /// </summary>
    public enum Ease { Unset, Linear, InOutSine, InBack, OutQuad }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal Action<float[]> setter;
        internal float[] start, end;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, loopsDone;
        internal TweenCallback onComplete;

        internal void Apply(float t)
        {
            float e = Eased(t);
            setter(start.Select((s, i) => s + (end[i] - s) * e).ToArray());
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
                case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener To(object target, float[] start, float[] end, Action<float[]> setter, float duration)
        {
            Tweener tween = new Tweener { target = target, start = start, end = end, setter = setter, duration = duration };
            tweens.Add(tween);
            if (duration <= 0) tween.Apply(1);
            return tween;
        }

        /// <summary>Moves every tween by one frame; one whose target is destroyed is dropped.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.target is UnityEngine.Object o && o == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                if (tween.elapsed < tween.duration)
                {
                    tween.Apply(tween.elapsed / tween.duration);
                    continue;
                }
                tween.Apply(1);
                // A loop count of -1, endless in DOTween, ends here after one pass because
                // ++loopsDone < -1 is never true.
                if (++tween.loopsDone < tween.loops)
                {
                    tween.elapsed = 0;
                    tween.Apply(0);
                    continue;
                }
                tween.onComplete?.Invoke();
                tweens.Remove(tween);
            }
        }

        /// <summary>Every tween of the target back to its start value, and stopped.</summary>
        internal static int Rewind(object target)
        {
            List<Tween> found = tweens.Where(t => t.target == target).ToList();
            foreach (Tween tween in found)
            {
                tween.Apply(0);
                tweens.Remove(tween);
            }
            return found.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Restarts the tween; OnComplete runs after the last loop.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static float[] V(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 V(float[] f) => new Vector3(f[0], f[1], f[2]);
        static float[] C(Color c) => new[] { c.r, c.g, c.b, c.a };

        public static Tweener DOMove(this Transform t, Vector3 to, float duration) =>
            DOTween.To(t, V(t.position), V(to), v => t.position = V(v), duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) =>
            DOTween.To(t, V(t.localPosition), V(to), v => t.localPosition = V(v), duration);

        /// <summary>
        /// snapping is ignored; DOTween rounds the values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform t, float to, float duration, bool snapping = false) =>
            DOTween.To(t, new[] { t.localPosition.x }, new[] { to }, v => t.localPosition = new Vector3(v[0], t.localPosition.y, t.localPosition.z), duration);

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration) =>
            DOTween.To(t, new[] { t.localPosition.y }, new[] { to }, v => t.localPosition = new Vector3(t.localPosition.x, v[0], t.localPosition.z), duration);

        /// <summary>
        /// Euler angles are interpolated one by one from the 0..360 values of eulerAngles, so 350
        /// to 10 turns back through 180, not by DOTween's default shortest route.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 to, float duration) =>
            DOTween.To(t, V(t.eulerAngles), V(to), v => t.eulerAngles = V(v), duration);

        public static Tweener DOScale(this Transform t, float to, float duration) =>
            DOTween.To(t, V(t.localScale), new[] { to, to, to }, v => t.localScale = V(v), duration);

        public static Tweener DOScaleX(this Transform t, float to, float duration) =>
            DOTween.To(t, new[] { t.localScale.x }, new[] { to }, v => t.localScale = new Vector3(v[0], t.localScale.y, t.localScale.z), duration);

        public static Tweener DOScaleY(this Transform t, float to, float duration) =>
            DOTween.To(t, new[] { t.localScale.y }, new[] { to }, v => t.localScale = new Vector3(t.localScale.x, v[0], t.localScale.z), duration);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 to, float duration) =>
            DOTween.To(t, new[] { t.sizeDelta.x, t.sizeDelta.y }, new[] { to.x, to.y }, v => t.sizeDelta = new Vector2(v[0], v[1]), duration);

        public static Tweener DOFade(this Material m, float to, float duration) =>
            DOTween.To(m, new[] { m.color.a }, new[] { to }, v => m.color = new Color(m.color.r, m.color.g, m.color.b, v[0]), duration);

        public static Tweener DOFade(this SpriteRenderer s, float to, float duration) =>
            DOTween.To(s, new[] { s.color.a }, new[] { to }, v => s.color = new Color(s.color.r, s.color.g, s.color.b, v[0]), duration);

        public static Tweener DOFade(this Graphic g, float to, float duration) =>
            DOTween.To(g, new[] { g.color.a }, new[] { to }, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v[0]), duration);

        public static Tweener DOColor(this Graphic g, Color to, float duration) =>
            DOTween.To(g, C(g.color), C(to), v => g.color = new Color(v[0], v[1], v[2], v[3]), duration);

        /// <summary>Stops the target's tweens where they are.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.tweens.RemoveAll(t => t.target == target);

        /// <summary>
        /// includeDelay is ignored, and the rewound tweens are removed, whereas DOTween keeps them
        /// paused at their start for a later play.
        /// </summary>
        public static int DORewind(this Component target, bool includeDelay = true) => DOTween.Rewind(target);
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Present because a script names the namespace.</summary>
    public static class DOTweenComponentPlaceholder { }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Present because a script names the namespace.</summary>
    public static class OptionsPlaceholder { }
}
