// Stand-in for DOTween (asset-store package, not on this machine): the tween manager, run on the engine's frames.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only six eases, where DOTween has several dozen.
    /// </summary>
    public enum Ease { Linear, OutSine, InOutSine, OutQuad, InBack, InOutBack }

    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        internal static readonly LerpPlugin<float> FloatLerp = new LerpPlugin<float>((a, b, p) => a + (b - a) * p);
        internal static readonly LerpPlugin<Vector2> Vector2Lerp = new LerpPlugin<Vector2>((a, b, p) => a + (b - a) * p);
        internal static readonly LerpPlugin<Vector3> Vector3Lerp = new LerpPlugin<Vector3>((a, b, p) => a + (b - a) * p);

        static DOTween()
        {
            PlayerLoop.FrameUpdate += Update;
            PlayerLoop.Resetting += () =>
            {
                foreach (Tween t in tweens)
                {
                    t.active = false;
                }
                tweens.Clear();
            };
        }

        /// <summary>
        /// Returns NoOptions where DOTween gives FloatOptions, so the float snapping option is
        /// missing here.
        /// </summary>
        public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(FloatLerp, getter, setter, endValue, duration);
        }

        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            var t = new TweenerCore<T1, T2, TPlugOptions>(plugin, getter, setter, endValue, duration);
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        // A new tween reads its start value and gets its first step on the first frame after it was made.
        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.playing)
                {
                    t.Goto(t.elapsed + dt, true);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            t.autoKill = true;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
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
    }

    public static class TweenExtensions
    {
        // An extension, as in DOTween, so a tween field that was never set (null) can be killed.
        public static void Kill(this Tween t)
        {
            // There is no complete flag, unlike DOTween's Kill, so a tween killed here never jumps
            // to its end value first.
            if (t != null && t.active)
            {
                DOTween.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Returns NoOptions where DOTween's shortcuts give VectorOptions, so axis constraints and
        /// snapping are not available.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, NoOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(DOTween.Vector3Lerp, () => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector2, Vector2, NoOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(DOTween.Vector2Lerp, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration).SetTarget(target);
        }
    }
}
