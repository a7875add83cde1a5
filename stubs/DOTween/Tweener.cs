// Stand-in for DOTween's Tweener (DG.Tweening), written for this project's scripts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween of one value. Its setup runs when the tween starts playing: it reads the start value
    /// and returns the writer that takes eased progress (0 = start, 1 = end, beyond for overshoot).
    /// </summary>
    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> _setup;
        private Action<float> _apply;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
            : base(Ease.OutQuad)
        {
            _target = target;
            _duration = Math.Max(0f, duration);
            _setup = setup;
        }

        internal override void Startup()
        {
            if (TargetDead)
            {
                _lost = true;
                return;
            }

            try
            {
                _apply = _setup();
            }
            catch (Exception exception)
            {
                LoseAfter(exception);
            }
        }

        internal override void ApplyDisplay(float from, float to, bool forward, bool callbacks)
        {
            if (_lost || _apply == null)
            {
                return;
            }

            if (TargetDead)
            {
                _lost = true;
                return;
            }

            float progress = _duration > 0f ? to / _duration : (forward ? 1f : 0f);
            try
            {
                _apply(Easing.Evaluate(_ease, progress));
            }
            catch (Exception exception)
            {
                LoseAfter(exception);
            }
        }

        private void LoseAfter(Exception exception)
        {
            _lost = true;
            Debug.LogWarning("A tween stopped after an error in its target: " + exception.Message);
        }
    }
}
