// Stand-in for DOTween's TweenSettingsExtensions (DG.Tweening), written for this project's scripts.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._ease = ease;
            return t;
        }

        /// <summary>-1 loops forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t._started)
            {
                t._loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            }

            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t._started)
            {
                t._loopType = loopType;
            }

            return SetLoops(t, loops);
        }

        /// <summary>True: unscaled time (ignores Time.timeScale). Nested tweens follow their sequence.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t._unscaled = isIndependentUpdate;
            return t;
        }

        /// <summary>The tween is killed when <paramref name="gameObject"/> is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t._link = gameObject;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t._target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(s._duration, t);
            return s;
        }

        /// <summary>Starts <paramref name="t"/> at the position of the last tween, interval or callback added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.AddTween(s.LastPosition, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.AddTween(atPosition, t);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.AddCallback(atPosition, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }
    }
}
