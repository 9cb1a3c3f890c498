using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTweenPro-specific shortcuts and utilities
    /// </summary>
    public static class DOTweenProShortcuts
    {
        /// <summary>
        /// The instance is discarded at once; only the reference to the SpiralPlugin constructor
        /// matters here.
        /// </summary>
        static DOTweenProShortcuts()
        {
            // Simply dummy instance call to fool aggressive compiler win
            SpiralPlugin spiralPluginInstantiator = new SpiralPlugin();
        }


        #region Spiral

        /// <summary>
        /// Spirals/Fan the object's position in or out (based on the chosen mode) in a circular way, 
        /// like a spring that changes its diameter and gets smaller or bigger overshooting the target.
        /// The direction of the axis is ignored and only the orientation is used
        /// </summary>
        /// <param name="duration">Duration in seconds</param>
        /// <param name="axis">The axis to use. If not set it defaults to Vector3.forward</param>
        /// <param name="mode">Spiral mode</param>
        /// <param name="speed">Speed of the spiral (default: 1)</param>
        /// <param name="frequency">Frequency of the spiral (default: 10)</param>
        /// <param name="depth">The depth of the spiral, related to its angular speed (default: 0 - flat spiral)</param>
        /// <param name="snapping">OMIT THIS if you don't have to do a manual tween.
        /// If TRUE snaps all values to integers.
        /// Use this only with DynamicUpdate and when creating a manual tween, never as a shortcut animation and even then beware
        /// that this only works for floats and will throw crude exceptions with setFrom(vector) or similar)</param>
        public static Tweener DOSpiral(this Transform target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand, float speed = 1, float frequency = 10, float depth = 0, bool snapping = false)
        {
            // Correction for wrong number set if using custom editor
            if (Mathf.Approximately(speed, 0)) speed = 1;
            // Check axis
            if (null == axis || axis == Vector3.zero) axis = Vector3.forward;
            // A new options object per call, so tweens made by this method never share mode, speed
            // or snapping settings.
            SpiralOptions p = new SpiralOptions();
            p.mode = mode;
            p.speed = speed;
            p.frequency = frequency;
            p.depth = depth;
            p.snapping = snapping;
            // The end value is the axis, not a destination; the spiral plugin reads it as an
            // orientation. Reading and writing localPosition makes the spiral relative to the
            // parent.
            TweenerCore<Vector3, Vector3, SpiralOptions> t = DOTween.To(SpiralPlugin.Get(), () => target.localPosition, x => target.localPosition = x, axis.Value, duration);
            t.plugOptions = p;
            // Setting the target lets the tween be found or killed through the transform.
            return t.SetTarget(target);
        }

        /// <summary>
        /// <para>Spirals/Fan the object's position in or out (based on the chosen mode) in a circular way, 
        /// like a spring that changes its diameter and gets smaller or bigger overshooting the target.</para>
        /// <para>The direction of the axis is ignored and only the orientation is used</para>
        /// </summary>
        /// <para>This method must be applied to a gameObject with a rigidbody</para>
        /// <param name="duration">Duration in seconds</param>
        /// <param name="axis">The axis to use. If not set it defaults to Vector3.forward</param>
        /// <param name="mode">Spiral mode</param>
        /// <param name="speed">Speed of the spiral (default: 1)</param>
        /// <param name="frequency">Frequency of the spiral (default: 10)</param>
        /// <param name="depth">The depth of the spiral, related to its angular speed (default: 0 - flat spiral)</param>
        /// <param name="snapping">OMIT THIS if you don't have to do a manual tween.
        /// If TRUE snaps all values to integers.
        /// Use this only with DynamicUpdate and when creating a manual tween, never as a shortcut animation and even then beware
        /// that this only works for floats and will throw crude exceptions with setFrom(vector) or similar)</param>
        public static Tweener DOSpiral(this Rigidbody target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand, float speed = 1, float frequency = 10, float depth = 0, bool snapping = false)
        {
            // Correction for wrong number set if using custom editor
            if (Mathf.Approximately(speed, 0)) speed = 1;
            // Check axis
            if (null == axis || axis == Vector3.zero) axis = Vector3.forward;
            SpiralOptions p = new SpiralOptions();
            p.mode = mode;
            p.speed = speed;
            p.frequency = frequency;
            p.depth = depth;
            p.snapping = snapping;
            // Unlike the Transform overload this works in world space, and the setter goes through
            // MovePosition so the body is moved by physics rather than by writing its transform.
            // The axis was replaced above when null, so axis.Value cannot throw.
            TweenerCore<Vector3, Vector3, SpiralOptions> t = DOTween.To(SpiralPlugin.Get(), () => target.position, target.MovePosition, axis.Value, duration);
            t.plugOptions = p;
            return t.SetTarget(target);
        }
        #endregion
    }
}
