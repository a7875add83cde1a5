// Stand-in for DOTween's static DOTween class (DG.Tweening), written for this project's scripts.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            TweenManager.Add(sequence);
            return sequence;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Shortcuts.Create(null, duration, () =>
            {
                float start = getter();
                return progress => setter(start + (endValue - start) * progress);
            });
        }

        /// <summary>Kills the playing top-level tweens whose target is <paramref name="targetOrId"/>.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.Kill(targetOrId, complete);
        }
    }
}
