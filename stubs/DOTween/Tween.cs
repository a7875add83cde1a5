// Stand-in for DOTween's Tween (DG.Tweening), written for this project's scripts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Base of tweeners and sequences. Time within a tween is kept as the current loop index plus
    /// the time inside that loop, so endless loops never lose float precision.
    /// </summary>
    public abstract class Tween
    {
        internal float _duration;
        internal int _loops = 1;
        internal LoopType _loopType = LoopType.Restart;
        internal Ease _ease;
        internal bool _unscaled;
        internal object _target;
        internal GameObject _link;
        internal TweenCallback _onComplete;
        internal Sequence _parent;

        internal bool _active = true;
        internal bool _started;
        internal bool _isComplete;
        // Set when the target died or a setter threw: the tween stops writing and fires nothing.
        internal bool _lost;
        internal int _loopIndex;
        internal float _loopTime;

        internal Tween(Ease defaultEase)
        {
            _ease = defaultEase;
        }

        internal bool IsActiveDeep => _active && (_parent == null || _parent.IsActiveDeep);

        internal float Position => _loopIndex * _duration + _loopTime;

        // Length inside a parent sequence; endless loops count as one there.
        internal float Span => _duration * Math.Max(1, _loops);

        internal bool TargetDead => _target is UnityEngine.Object unityObject && unityObject == null;

        internal bool LinkDead => _link is not null && _link == null;

        internal abstract void Startup();

        // Shows the tween at display time `to` (0.._duration) coming from `from`.
        internal abstract void ApplyDisplay(float from, float to, bool forward, bool callbacks);

        internal virtual void StartNewLoop()
        {
        }

        internal void MoveTo(float position, bool forward, bool callbacks)
        {
            float current = _started ? Position : 0f;
            if (forward)
            {
                MoveForward(Math.Max(0f, position - current), callbacks);
            }
            else
            {
                MoveBackward(Math.Max(0f, current - position));
            }
        }

        internal void MoveForward(float delta, bool callbacks)
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }

            if (_duration <= 0f)
            {
                ApplyDisplay(0f, 0f, true, callbacks);
                if (_loops > 0)
                {
                    _loopIndex = _loops - 1;
                    FinishIfAtEnd(callbacks);
                }

                return;
            }

            float remaining = delta;
            while (true)
            {
                bool lastLoop = _loops > 0 && _loopIndex >= _loops - 1;
                float space = _duration - _loopTime;
                if (remaining < space)
                {
                    float to = _loopTime + remaining;
                    ApplyLoopSpan(_loopTime, to, callbacks);
                    _loopTime = to;
                    break;
                }

                ApplyLoopSpan(_loopTime, _duration, callbacks);
                remaining -= space;
                _loopTime = _duration;
                if (lastLoop || !IsActiveDeep)
                {
                    break;
                }

                _loopIndex++;
                _loopTime = 0f;
                StartNewLoop();
            }

            FinishIfAtEnd(callbacks);
        }

        // Only tweens nested in a rewinding sequence move backward, and those play a single loop.
        internal void MoveBackward(float delta)
        {
            if (!_started)
            {
                return;
            }

            _isComplete = false;
            if (_duration <= 0f)
            {
                ApplyDisplay(0f, 0f, false, false);
                return;
            }

            float to = Math.Max(0f, _loopTime - delta);
            ApplyLoopSpan(_loopTime, to, false);
            _loopTime = to;
        }

        private void ApplyLoopSpan(float fromTime, float toTime, bool callbacks)
        {
            bool reversed = _loopType == LoopType.Yoyo && _loopIndex % 2 == 1;
            float from = reversed ? _duration - fromTime : fromTime;
            float to = reversed ? _duration - toTime : toTime;
            bool forward = reversed ? toTime <= fromTime : toTime >= fromTime;
            ApplyDisplay(from, to, forward, callbacks);
        }

        private void FinishIfAtEnd(bool callbacks)
        {
            if (_isComplete || _loops <= 0 || _loopIndex < _loops - 1 || _loopTime < _duration)
            {
                return;
            }

            _isComplete = true;
            if (callbacks && !_lost && IsActiveDeep)
            {
                Invoke(_onComplete);
            }
        }

        /// <summary>
        /// Jumps a playing top-level tween to its end and fires its OnComplete (not the callbacks
        /// inside a sequence). Endless loops have no end, so it does nothing to them.
        /// </summary>
        internal void CompleteNow()
        {
            if (!_active || _parent != null || _loops < 0)
            {
                return;
            }

            if (_lost || TargetDead || LinkDead)
            {
                _active = false;
                return;
            }

            bool wasComplete = _isComplete;
            MoveForward(float.PositiveInfinity, false);
            if (_active && !_lost && !wasComplete)
            {
                _isComplete = true;
                Invoke(_onComplete);
            }

            _active = false;
        }

        internal void KillNow(bool complete)
        {
            if (!_active || _parent != null)
            {
                return;
            }

            if (complete)
            {
                CompleteNow();
            }

            _active = false;
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }

            // One failing callback must not stop the other tweens of this frame.
            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
