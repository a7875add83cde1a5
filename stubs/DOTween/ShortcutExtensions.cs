// Stand-in for DOTween's shortcut extensions on Transform, Component and AudioSource (DG.Tweening), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Shortcuts.Create(target, duration, () =>
            {
                float start = target.volume;
                return progress => target.volume = start + (endValue - start) * progress;
            });
        }

        /// <summary>
        /// Unlike DOTween, where snapping defaults to false, this stub makes callers pass the
        /// snapping argument.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping)
        {
            return Shortcuts.Create(target, duration, () =>
            {
                Vector3 start = target.position;
                return progress => target.position = Shortcuts.Snap(start + (endValue - start) * progress, snapping);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Shortcuts.Create(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return progress => target.localScale = start + (endValue - start) * progress;
            });
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Shortcuts.Create(target, duration, () =>
            {
                float start = target.localScale.x;
                return progress =>
                {
                    Vector3 scale = target.localScale;
                    target.localScale = new Vector3(start + (endValue - start) * progress, scale.y, scale.z);
                };
            });
        }

        /// <summary>Fast mode: each axis takes the short way round (at most 180 degrees).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is ignored: this stub always turns each euler axis the short way
            // (at most 180 degrees). DOTween's RotateMode also offers FastBeyond360, WorldAxisAdd
            // and LocalAxisAdd, which this stub does not have.
            return Shortcuts.Create(target, duration, () =>
            {
                Vector3 start = target.localEulerAngles;
                Vector3 change = new Vector3(
                    Shortcuts.DeltaAngle(start.x, endValue.x),
                    Shortcuts.DeltaAngle(start.y, endValue.y),
                    Shortcuts.DeltaAngle(start.z, endValue.z));
                return progress => target.localEulerAngles = new Vector3(
                    start.x + change.x * progress,
                    start.y + change.y * progress,
                    start.z + change.z * progress);
            });
        }

        /// <summary>Shakes the scale towards start + punch and back, ending on the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return Punch(target, () => target.localScale, value => target.localScale = value, punch, duration, vibrato, elasticity);
        }

        /// <summary>Shakes the local rotation (euler degrees) towards start + punch and back.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return Punch(target, () => target.localEulerAngles, value => target.localEulerAngles = value, punch, duration, vibrato, elasticity);
        }

        private static Tweener Punch(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            float[] swings = Shortcuts.PunchSwings(vibrato, elasticity);
            return Shortcuts.Create(target, duration, () =>
            {
                Vector3 start = getter();
                return progress => setter(start + punch * Shortcuts.SamplePunch(swings, progress));
            });
        }

        /// <summary>Kills the playing top-level tweens whose target is this component.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    internal static class Shortcuts
    {
        internal static Tweener Create(object target, float duration, Func<Action<float>> setup)
        {
            var tweener = new Tweener(target, duration, setup);
            TweenManager.Add(tweener);
            return tweener;
        }

        internal static Vector3 Snap(Vector3 value, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(value.x), MathF.Round(value.y), MathF.Round(value.z)) : value;
        }

        internal static Vector2 Snap(Vector2 value, bool snapping)
        {
            return snapping ? new Vector2(MathF.Round(value.x), MathF.Round(value.y)) : value;
        }

        internal static float DeltaAngle(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }

            return delta;
        }

        /// <summary>
        /// Waypoints of a punch as fractions of the punch vector: out to 1, then back and forth
        /// with shrinking swings (backswings scaled by elasticity), ending at 0.
        /// </summary>
        internal static float[] PunchSwings(int vibrato, float elasticity)
        {
            int count = Math.Max(1, vibrato) + 1;
            float backScale = Math.Clamp(elasticity, 0f, 1f);
            var points = new List<float> { 0f };
            for (int i = 0; i < count; i++)
            {
                float amplitude = 1f - (float)i / count;
                points.Add(i % 2 == 0 ? amplitude : -amplitude * backScale);
            }

            points.Add(0f);
            return points.ToArray();
        }

        internal static float SamplePunch(float[] points, float progress)
        {
            int segments = points.Length - 1;
            float position = Math.Clamp(progress, 0f, 1f) * segments;
            int index = Math.Min((int)position, segments - 1);
            float fraction = position - index;
            // Eased within each segment so the motion slows at every turning point.
            float smooth = 0.5f - 0.5f * MathF.Cos(fraction * MathF.PI);
            return points[index] + (points[index + 1] - points[index]) * smooth;
        }
    }
}
