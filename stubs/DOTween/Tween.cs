// Stand-in for DOTween (asset-store package, not on this machine): a tween's timeline, easing and loops.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true;
        internal object target;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal float duration;
        internal float elapsed;
        internal bool active = true, playing = true, complete;
        bool startupDone, playedOnce;

        internal abstract void Startup();
        internal abstract void Apply(float easedElapsed);

        // Moves to `position` seconds from the start (all loops); `update` marks a step of play, which fires OnStart once.
        internal void Goto(float position, bool update)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (update && !playedOnce)
            {
                playedOnce = true;
                if (onStart != null) onStart();
            }
            bool wasComplete = complete;
            float total = duration * loops;
            complete = loops >= 0 && position >= total - 1e-4f; // a second of 1/60 s frames sums to just under 1
            elapsed = complete ? total : position;
            int loop = complete ? loops - 1 : duration > 0 ? (int)(elapsed / duration) : 0;
            float f = complete || duration <= 0 ? 1 : elapsed / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
            Apply(Evaluate(ease, f) * duration);
            if (onUpdate != null) onUpdate();
            if (complete && !wasComplete && active)
            {
                playing = false;
                if (onComplete != null) onComplete();
                if (autoKill) this.Kill();
            }
        }

        /// <summary>
        /// These are internal instance methods here, whereas DOTween offers Play, Pause, Rewind and
        /// Restart as public extension methods that return the tween.
        /// </summary>
        internal void Play()
        {
            playing = !complete;
        }

        internal void Pause()
        {
            playing = false;
        }

        internal void Rewind()
        {
            playing = false;
            Goto(0, false);
        }

        internal void Restart()
        {
            Goto(0, false);
            playing = true;
        }

        static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (ease)
            {
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1);
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.InOutBack:
                    t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                    t -= 2;
                    return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
                default: return t;
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T pNewValue);

    /// <summary>
    /// Has none of DOTween's ChangeStartValue or ChangeEndValue methods, so a tween's end value is
    /// fixed once it is made.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        public TPlugOptions plugOptions;
        readonly ABSTweenPlugin<T1, T2, TPlugOptions> plugin;
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        T1 startValue;

        internal TweenerCore(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.plugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float easedElapsed)
        {
            setter(plugin.Evaluate(plugOptions, startValue, endValue, easedElapsed, duration));
        }
    }
}
