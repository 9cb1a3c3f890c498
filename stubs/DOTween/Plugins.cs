// Stand-in for DOTween (asset-store package, not on this machine): plugins computing a tween's value.
using System;
using UnityEngine;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public enum SpiralMode { Expand }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions
    {
    }

    public struct SpiralOptions
    {
        public SpiralMode mode;
        public float speed, frequency, depth;
        public bool snapping;
    }
}

namespace DG.Tweening.Plugins.Core
{
    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions>
    {
        // The value `elapsed` (eased) seconds into a loop of `duration` seconds.
        public abstract T1 Evaluate(TPlugOptions options, T1 startValue, T2 endValue, float elapsed, float duration);
    }
}

namespace DG.Tweening.Plugins
{
    internal class LerpPlugin<T> : ABSTweenPlugin<T, T, NoOptions>
    {
        readonly Func<T, T, float, T> lerp;

        public LerpPlugin(Func<T, T, float, T> lerp)
        {
            this.lerp = lerp;
        }

        public override T Evaluate(NoOptions options, T startValue, T endValue, float elapsed, float duration)
        {
            return lerp(startValue, endValue, duration > 0 ? elapsed / duration : 1);
        }
    }

    public class SpiralPlugin : ABSTweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        static SpiralPlugin instance;

        public static ABSTweenPlugin<Vector3, Vector3, SpiralOptions> Get()
        {
            return instance ?? (instance = new SpiralPlugin());
        }

        // endValue is the axis. The value circles the start across the axis, `frequency` radians a second, at a radius
        // of `speed` x time, drifting `depth` x time along the axis.
        public override Vector3 Evaluate(SpiralOptions o, Vector3 startValue, Vector3 axis, float elapsed, float duration)
        {
            float len = MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            float nx = axis.x / len, ny = axis.y / len, nz = axis.z / len;
            // u = n x up, or n x right when the axis is vertical; v = n x u
            float ux = -nz, uy = 0, uz = nx;
            if (ux * ux + uz * uz < 1e-6f)
            {
                ux = 0;
                uy = nz;
                uz = -ny;
            }
            float ul = MathF.Sqrt(ux * ux + uy * uy + uz * uz);
            ux /= ul;
            uy /= ul;
            uz /= ul;
            float vx = ny * uz - nz * uy, vy = nz * ux - nx * uz, vz = nx * uy - ny * ux;
            float r = o.speed * elapsed;
            float c = MathF.Cos(o.frequency * elapsed) * r, s = MathF.Sin(o.frequency * elapsed) * r, d = o.depth * elapsed;
            var p = new Vector3(startValue.x + ux * c + vx * s + nx * d, startValue.y + uy * c + vy * s + ny * d, startValue.z + uz * c + vz * s + nz * d);
            return o.snapping ? new Vector3(MathF.Round(p.x), MathF.Round(p.y), MathF.Round(p.z)) : p;
        }
    }
}
