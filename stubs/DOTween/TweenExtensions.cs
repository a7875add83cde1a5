// Stand-in for DOTween's TweenExtensions (DG.Tweening), written for this project's scripts.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>False once the tween is killed or has completed (completed tweens are killed).</summary>
        public static bool IsActive(this Tween t)
        {
            return t.IsActiveDeep;
        }

        /// <summary>Nested tweens are controlled only through their sequence.</summary>
        public static void Kill(this Tween t, bool complete)
        {
            t.KillNow(complete);
        }

        /// <summary>Jumps to the end and fires OnComplete; does nothing to endless loops.</summary>
        public static void Complete(this Tween t)
        {
            t.CompleteNow();
        }

        /// <summary>For coroutines: waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTweenCompletion(t);
        }

        private sealed class WaitForTweenCompletion : CustomYieldInstruction
        {
            private readonly Tween _tween;

            public WaitForTweenCompletion(Tween tween)
            {
                _tween = tween;
            }

            public override bool keepWaiting => _tween.IsActiveDeep && !_tween._isComplete;
        }
    }
}
